/*
 * Base for commands that open a block closed by a later end line: when the block is popped,
 * execution is re-enabled if it was disabled, and otherwise ProcessEnd runs.
 */
namespace Quanotra.XGen.Commands
{
	/// <summary>
	/// This class handles a block of commands.
	/// </summary>
	public abstract class BaseBlockCommand : BaseCommand
	{
		protected BaseBlockCommand()
			: base()
		{
		}


		public virtual void ProcessEnd(ScriptParser parser)
		{
		}

		public virtual void ProcessBreak(ScriptParser parser)
		{
		}

		public override BaseCommand NotifyCommandPopped(ScriptParser parser)
		{
			BaseCommand result = base.NotifyCommandPopped(parser);

			if (parser.IsExecutionDisabled)
			{
				parser.EnableExecution();

				return result;
			}

			ProcessEnd(parser);

			return result;
		}
	}
}
