/*
 * Returns the directory part of one evaluated path, so "C:\a\b.txt" gives "C:\a"; any other
 * argument count throws.
 */
using System;
using System.IO;

namespace Quanotra.XGen.Functions
{
	class DirectoryPathFunction : BaseFunction
	{
		public override string Name
		{
			get
			{
				return "directory-path";
			}
		}

		public override object Evaluate(DataProvider provider, string funcName, string[] arguments)
		{
			if (arguments.Length != 1)
			{
				throw new ArgumentException("Wrong argument count");
			}
			return Path.GetDirectoryName(provider.EvalExpression(arguments[0], false).TextValue);
		}
	}
}
