/*
 * Base for named script functions that evaluate raw argument strings against a DataProvider.
 */
namespace Quanotra.XGen.Functions
{
	public abstract class BaseFunction
	{
		protected BaseFunction()
		{
		}

		public abstract string Name { get; }

		public abstract object Evaluate(DataProvider provider, string funcName, string[] arguments);
	}
}
