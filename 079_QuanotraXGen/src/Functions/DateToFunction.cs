/*
 * Turns a day-month-year date that uses any of . , ; : - / as separator into yyyy-mm-dd text,
 * widening two-digit years with an optional pivot year.
 */
using System;
using System.Globalization;

namespace Quanotra.XGen.Functions
{
	class DateToFunction : BaseFunction
	{
		public override string Name
		{
			get
			{
				return "date-to-yyyy-mm-dd";
			}
		}

		public override object Evaluate(DataProvider provider, string funcName, string[] arguments)
		{
			decimal pivotYear = 0;
			string dateValue = provider.EvalExpression(arguments[0]).TextValue;


			if (arguments.Length > 1)
			{
				pivotYear = decimal.Parse(provider.EvalExpression(arguments[1]).TextValue, NumberStyles.Number, CultureInfo.InvariantCulture);
			}
			
			string[] items = dateValue.Split (new char[] { '.', ',', ';', ':', '-', '/' });

			if (items.Length != 3)
			{
				throw new ArgumentException (string.Format ("Date {0} has not 3 elements", dateValue));
			}

			int day   = int.Parse (items[0], NumberStyles.Integer, CultureInfo.InvariantCulture);
			int month = int.Parse (items[1], NumberStyles.Integer, CultureInfo.InvariantCulture);
			int year  = int.Parse (items[2], NumberStyles.Integer, CultureInfo.InvariantCulture);

			// Only two-digit years are widened, and only with a nonzero pivot. With pivot 1950 the
			// base is 1900 and the cut is 50, so "05.03.21" becomes 2021-03-05 and "05.03.75"
			// becomes 1975-03-05. Without a pivot, year 21 is written as 0021.
			if (items[2].Length == 2 && pivotYear != 0)
			{
				int pivotYearBase  = 100 * (int) (pivotYear / 100);
				int pivotYearValue = (int) (pivotYear % 100);


				if (year < pivotYearValue)
				{
					year += pivotYearBase + 100;
				}
				else
				{
					year += pivotYearBase;
				}
			}

			return string.Format(CultureInfo.InvariantCulture, "{0:0000}-{1:00}-{2:00}", year, month, day);
		}
	}
}
