/*
 * Implements the conditional block command by comparing two evaluated expressions as text, as
 * ordinal dates or as decimal numbers. When the test fails it disables execution, and in every
 * case it pushes itself so that a later end pops it. While execution is already disabled it only
 * disables again and pushes, which pairs with the EnableExecution that BaseBlockCommand does when
 * the block is popped.
 */
using System;
using System.Globalization;

namespace Quanotra.XGen.Commands
{
	public class IfCommand : BaseBlockCommand
	{
		public bool Condition
		{
			get
			{
				return this.condition;
			}
		}

		public override void Execute(ScriptParser parser, ScriptSourceLine line)
		{
			if (parser.IsExecutionDisabled)
			{
				parser.DisableExecution ();
			}
			else
			{
				string    notToken1 = this.Arguments[1];
				string    comp      = this.Arguments[3];
				string    value1    = parser.DataProvider.EvalExpression (this.Arguments[2]).TextValue;
				string    value2    = parser.DataProvider.EvalExpression (this.Arguments[4]).TextValue;

				// The comparisons bind tighter than ^, so this is (not given) XOR (operator is
				// !=). For "if not a != b" both are true, so not is false and the test is plain
				// equality.
				bool      not  = notToken1 != "" ^ comp == "!=";
				bool      cond;

				switch (comp)
				{
					case "equals":
					case "==":
					case "!=":
						cond = value1 == value2;
						break;

					case "lt-date":
						cond = IfCommand.CompareDate (value1, value2) == -1;
						break;

					case "gt-date":
						cond = IfCommand.CompareDate (value1, value2) == 1;
						break;

					case "lt-num":
						cond = IfCommand.CompareNum (value1, value2) == -1;
						break;

					case "gt-num":
						cond = IfCommand.CompareNum (value1, value2) == 1;
						break;

					default:
						throw new Exception ("Invalid comparison keyword '" + comp + "'");
				}
				
				// A true result sets Condition and leaves execution on; otherwise the body is
				// skipped until the matching end.
				if (not ^ cond)
				{
					this.condition = true;
				}
				else
				{
					parser.DisableExecution ();
				}
			}

			parser.PushCommand (this);
		}

		private static int CompareDate(string valueA, string valueB)
		{
			string[] partsA = valueA.Split (new char[] { '-' });
			string[] partsB = valueB.Split (new char[] { '-' });

			// Each value must have three dash-separated parts shaped as dd-mm-yyyy or yyyy-mm-dd;
			// any other shape throws.
			if (partsA.Length != 3
				|| (partsA[0].Length != 2 || partsA[1].Length != 2 || partsA[2].Length != 4)
				&& (partsA[0].Length != 4 || partsA[1].Length != 2 || partsA[2].Length != 2))
			{
				throw new Exception (string.Format ("Argument {0} not in standard dd-mm-yyyy or yyyy-mm-dd date format", valueA));
			}

			if (partsB.Length != 3
				|| (partsB[0].Length != 2 || partsB[1].Length != 2 || partsB[2].Length != 4)
				&& (partsB[0].Length != 4 || partsB[1].Length != 2 || partsB[2].Length != 2))
			{
				throw new Exception (string.Format ("Argument {0} not in standard dd-mm-yyyy or yyyy-mm-dd date format", valueB));
			}

			// Both forms become yyyymmdd with no dashes: "05-03-2021" and "2021-03-05" both become
			// "20210305" and are compared ordinally.
			valueA = partsA[0].Length == 4 ? valueA.Replace ("-", "") : partsA[2] + partsA[1] + partsA[0];
			valueB = partsB[0].Length == 4 ? valueB.Replace ("-", "") : partsB[2] + partsB[1] + partsB[0];

			// Callers test for exactly -1 or 1.
			return Math.Sign (string.CompareOrdinal (valueA, valueB));
		}

		private static int CompareNum(string valueA, string valueB)
		{
			decimal numberA;
			decimal numberB;

			// NumberStyles.Number with the invariant culture accepts a sign, a decimal point and
			// comma group separators, so "-1,000.5" parses; text that does not parse throws.
			if (!decimal.TryParse (valueA, NumberStyles.Number, CultureInfo.InvariantCulture, out numberA))
			{
				throw new Exception (string.Format ("Argument {0} not a valid number", valueA));
			}

			if (!decimal.TryParse (valueB, NumberStyles.Number, CultureInfo.InvariantCulture, out numberB))
			{
				throw new Exception (string.Format ("Argument {0} not a valid number", valueB));
			}

			return decimal.Compare (numberA, numberB);
		}

		protected override string GetRegexSource()
		{
			// Groups: 1 is "not " or empty, 2 is the left operand, 3 is the operator, and 4 is the
			// right operand.
			string tok1 = "if (not |)" + BaseCommand.TokenOrString + " (equals|==|!=|lt-date|gt-date|lt-num|gt-num) " + BaseCommand.TokenOrString;

			return tok1 + @"\s*$";
		}

		protected bool condition;
	}
}
