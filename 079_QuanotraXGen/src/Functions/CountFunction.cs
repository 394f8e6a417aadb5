/*
 * Evaluates the first argument and returns its Count as invariant text, or its collection's count
 * when Count is zero.
 */
using System;
using System.Globalization;

namespace Quanotra.XGen.Functions
{
	class CountFunction : BaseFunction
	{
		public override string Name
		{
			get
			{
				return "count";
			}
		}

		public override object Evaluate(DataProvider provider, string funcName, string[] arguments)
		{
			DataItem item = provider.EvalExpression (arguments[0]);

			return (item.Count == 0 ? item.CollectionValue.Count : item.Count).ToString (CultureInfo.InvariantCulture);
		}
	}
}
