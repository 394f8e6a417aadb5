/*
 * Runs a map block, unless execution is disabled. The key expression in the header is evaluated,
 * and the lines that follow, of the form 'condition => value', are read. The destination variable
 * gets the value whose condition equals the key, or the else or otherwise value as a fallback.
 * When execution is disabled, the block lines are still read, so the parser resumes after them.
 */
using System;
using System.Linq;


namespace Quanotra.XGen.Commands
{
	public class MapCommand : BaseCommand
	{
		public override void Execute(ScriptParser parser, ScriptSourceLine line)
		{
			if (parser.IsExecutionDisabled)
			{
				//	Skip the lines that make up the map command.
				
				while (true)
				{
					ScriptSourceLine l = parser.ReadLine ();
					
					if (l == null)
					{
						break;
					}
					
					if (!parser.CurrentLine.Value.Contains ("=>"))
					{
						return;
					}
				}

				return;
			}
			
			string dst_var_name    = this.Arguments[2];
			string key             = parser.DataProvider.EvalExpression(this.Arguments[1]).TextValue;
			string value_for_key   = null;
			string value_for_other = null;

			string var_name;
			var data_item = parser.DataProvider.GetVariableReference(dst_var_name, out var_name);
			
			// Every value is evaluated, even on lines that don't match, and a later match
			// overwrites an earlier one: key b with 'a => 1', 'b => 2', 'else => 3' sets 2.
			while (true)
			{
				ScriptSourceLine l = parser.ReadLine ();
				
				if (l == null)
				{
					break;
				}
				
				int pos = l.Value.IndexOf ("=>");
				
				string cond = l.Value.Substring (0, pos).Trim ();
				string val  = parser.DataProvider.EvalExpression (l.Value.Substring (pos + 2).Trim ()).TextValue;

				if (cond == "else"
					|| cond == "otherwise")
				{
					value_for_other = val;
				}
				else
				{
					cond = parser.DataProvider.EvalExpression (cond).TextValue;
					
					if (key == cond)
					{
						value_for_key = val;
					}
				}
				
				if (!parser.CurrentLine.Value.Contains ("=>"))
				{
					break;
				}
			}

			// A key match wins over the fallback whatever the line order; with neither, the
			// variable is left as it was.
			if (value_for_key != null)
			{
				data_item.SetChild (var_name, new DataItem (value_for_key));
				return;
			}
			if (value_for_other != null)
			{
				data_item.SetChild (var_name, new DataItem (value_for_other));
				return;
			}
		}

		protected override string GetRegexSource()
		{
			return @"map " + TokenOrString + " to " + Token + @"\s*:\s*$";
		}
	}
}
