namespace Quanotra.XGen
{
	using System.Collections.Generic;
	using Quanotra.XGen.Functions;

	/// <summary>
	/// The functions that expressions may call, such as <c>count(items)</c>.
	/// </summary>
	public static class FunctionManager
	{
		public static IEnumerable<BaseFunction> Functions
		{
			get
			{
				return FunctionManager.functions;
			}
		}

		private static readonly BaseFunction[] functions = new BaseFunction[]
		{
			new CombinePathFunction (),
			new CountFunction (),
			new DateToFunction (),
			new DirectoryPathFunction (),
		};
	}
}
