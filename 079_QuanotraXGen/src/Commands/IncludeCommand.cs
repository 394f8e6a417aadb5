/*
 * Splices another script file, read as UTF-8, into the parser at this point unless execution is
 * disabled.
 */
using System.IO;
using System.Text;

namespace Quanotra.XGen.Commands
{
	public class IncludeCommand : BaseCommand
	{
		public override void Execute(ScriptParser parser, ScriptSourceLine line)
		{
			if (!parser.IsExecutionDisabled)
			{
				string path = parser.DataProvider.EvalExpression(this.Arguments[1]).TextValue;

				// A path with no colon is taken relative to the directory of the including script.
				if (!path.Contains(":"))
				{
					path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(line.ScriptSource.Path), path);
				}

				parser.IncludeSource(ScriptSource.Load(path, Encoding.UTF8));
			}
		}

		protected override string GetRegexSource()
		{
			return "include (?:|file |from file )" + BaseCommand.TokenOrString + @"\s*$";
		}
	}
}
