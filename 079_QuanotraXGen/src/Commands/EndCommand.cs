/*
 * Closes the innermost open block by popping the parser's top command, and it does so even while
 * execution is disabled.
 */
namespace Quanotra.XGen.Commands
{
	public class EndCommand : BaseCommand
	{
		public override void Execute(ScriptParser parser, ScriptSourceLine line)
		{
			parser.PopCommand ();
		}

		protected override string GetRegexSource()
		{
			return "end" + @"\s*$";
		}
	}
}
