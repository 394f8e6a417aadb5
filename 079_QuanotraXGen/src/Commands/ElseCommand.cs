using System;

namespace Quanotra.XGen.Commands
{
	/// <summary>
	/// Closes the if block on top of the stack and opens the opposite one, which the next end
	/// closes.
	/// </summary>
	public class ElseCommand : BaseBlockCommand
	{
		public override void Execute(ScriptParser parser, ScriptSourceLine line)
		{
			var ifCommand = parser.PeekCommand () as IfCommand;

			if (ifCommand == null)
			{
				throw new ArgumentException ("Misplaced else command");
			}

			parser.PopCommand ();

			// Still disabled after the pop means an enclosing block is skipped.
			if (ifCommand.Condition || parser.IsExecutionDisabled)
			{
				parser.DisableExecution ();
			}

			parser.PushCommand (this);
		}

		protected override string GetRegexSource()
		{
			return "else" + @"\s*$";
		}
	}
}
