/*
 * Assigns an expression's value to a variable: the right side is evaluated first, then the
 * destination path is resolved to a parent item and leaf name, and that leaf is set.
 */
namespace Quanotra.XGen.Commands
{
	public class SetCommand : BaseCommand
	{
		public override void Execute(ScriptParser parser, ScriptSourceLine line)
		{
			if (!parser.IsExecutionDisabled)
			{
				string dst_var_name = this.Arguments[1];
				DataItem value = parser.DataProvider.EvalExpression(this.Arguments[2]);

				string var_name;
				var data_item = parser.DataProvider.GetVariableReference(dst_var_name, out var_name);
				data_item.SetChild(var_name, value);
			}
		}

		protected override string GetRegexSource()
		{
			return "set " + Token + @"\s*=\s*" + TokenOrString + @"\s*$";
		}
	}
}
