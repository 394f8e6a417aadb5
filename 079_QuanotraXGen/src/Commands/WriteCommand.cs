/*
 * Evaluates an expression and writes its text to standard output or to the diagnostics trace, as
 * the optional destination chooses, when execution is enabled.
 */
using System;
using System.Diagnostics;

namespace Quanotra.XGen.Commands
{
	public class WriteCommand : BaseCommand
	{
		public override void Execute(ScriptParser parser, ScriptSourceLine line)
		{
			if (!parser.IsExecutionDisabled)
			{
				string text = this.Arguments[1];
				string dest = this.Arguments[2];
				var value = parser.DataProvider.EvalExpression (text);

				// Any destination other than empty, console or trace writes nothing.
				switch (dest)
				{
					case "":
					case "console":
						Console.WriteLine (value.TextValue);
						break;

					case "trace":
						Trace.WriteLine (value.TextValue);
						break;
				}
			}
		}

		protected override string GetRegexSource()
		{
			return "write " + TokenOrString + @"(?:| to (console|trace))" + @"\s*$";
		}
	}
}
