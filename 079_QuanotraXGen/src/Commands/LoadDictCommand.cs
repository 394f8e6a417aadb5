/*
 * Reads a settings file into a DataItem stored under a dictionary name, and does nothing while
 * execution is disabled.
 */
namespace Quanotra.XGen.Commands
{
	public class LoadDictCommand : BaseCommand
	{
		public override void Execute(ScriptParser parser, ScriptSourceLine line)
		{
			if (!parser.IsExecutionDisabled)
			{
				string path = parser.DataProvider.EvalExpression(this.Arguments[1], false).TextValue;
				// The dictionary name is used as written, not evaluated, and replaces any item of
				// that name.
				string dict = this.Arguments[2];

				parser.DataProvider.Items[dict] = new DataItem(IO.ReadSettings (path));
			}
		}

		protected override string GetRegexSource()
		{
			string tok = "load (?:|file |from file )" + BaseCommand.TokenOrString + " into dict " + BaseCommand.Token;
			return tok + @"\s*$";
		}
	}
}
