/*
 * Handles a one-line conditional exit. When the equality test holds, it checks that the innermost
 * open block suits the exit kind, then disables execution and pushes itself. When it is popped, it
 * tells that block to break, re-enables execution and pops the block too, returning it.
 */
using System;

namespace Quanotra.XGen.Commands
{
	public class IfExitBlockCommand : BaseCommand
	{
		public override void Execute(ScriptParser parser, ScriptSourceLine line)
		{
			if (parser.IsExecutionDisabled)
			{
				parser.DisableExecution ();
				return;
			}
			
			string notToken1 = this.Arguments[1];
			string comp      = this.Arguments[3];
			string value1 = parser.DataProvider.EvalExpression(this.Arguments[2]).TextValue;
			string value2 = parser.DataProvider.EvalExpression(this.Arguments[4]).TextValue;

			bool   not       = notToken1 != "" ^ comp == "!=";
			bool   cond      = value1 == value2;

			if (not ^ cond)
			{
				this.blockCommand = parser.PeekCommand () as BaseBlockCommand;

				// Arguments[5] is "loop" or "block". A loop exit needs a ForEachCommand on top,
				// and a block exit needs an IfCommand (IfValidationCommand counts) or an
				// ElseCommand.
				switch (this.Arguments[5])
				{
					case "loop":
						
						if (this.blockCommand as ForEachCommand == null)
						{
							throw new ArgumentException ("Misplaced if ... exit loop command");
						}

						break;
					case "block":
						
						if (this.blockCommand as IfCommand == null && this.blockCommand as ElseCommand == null)
						{
							throw new ArgumentException ("Misplaced if ... exit block command");
						}
						
						break;
				}

				parser.DisableExecution ();
				
				parser.PushCommand (this);
			}
		}

		public override BaseCommand NotifyCommandPopped(ScriptParser parser)
		{
			this.blockCommand.ProcessBreak (parser);

			parser.EnableExecution ();

			return parser.PopCommand ();
		}

		protected override string GetRegexSource()
		{
			string tok1 = "if (not |)" + BaseCommand.TokenOrString + " (equals|==|!=) " + BaseCommand.TokenOrString;
			
			return tok1 + " exit (loop|block)" + @"\s*$";
		}

		private BaseBlockCommand blockCommand;
	}
}
