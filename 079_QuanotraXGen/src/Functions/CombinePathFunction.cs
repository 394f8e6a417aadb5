/*
 * Joins evaluated path parts with Path.Combine from left to right; slashes in each argument's text
 * become backslashes before that argument is evaluated.
 */
using System.IO;

namespace Quanotra.XGen.Functions
{
	class CombinePathFunction : BaseFunction
	{
		public override string Name
		{
			get
			{
				return "combine-path";
			}
		}

		public override object Evaluate(DataProvider provider, string funcName, string[] arguments)
		{
			string path = provider.EvalExpression(arguments[0].Replace('/', '\\'), false).TextValue;

			for (int i = 1; i < arguments.Length; i++)
			{
				path = Path.Combine(path, provider.EvalExpression(arguments[i].Replace('/', '\\'), false).TextValue);
			}

			return path;
		}
	}
}
