using System.Collections.Generic;
using System.Linq;

namespace Quanotra.XGen.Commands
{
	/// <summary>
	/// Runs the lines up to the matching end once per item of a collection, with the item in the
	/// variable; a dictionary entry keeps its key as the item's name.
	/// </summary>
	/// <example>
	/// foreach person in staff
	/// </example>
	public class ForEachCommand : BaseBlockCommand
	{
		public override void Execute(ScriptParser parser, ScriptSourceLine line)
		{
			if (!parser.IsExecutionDisabled)
			{
				var collection = parser.DataProvider.EvalExpression (this.Arguments[2]).CollectionValue;

				this.items = collection == null ? new List<DataItem> () : collection.Cast<object> ().Select (ForEachCommand.ToDataItem).ToList ();
				this.start = parser.GetPosition ();
			}

			if (parser.IsExecutionDisabled || this.items.Count == 0)
			{
				parser.DisableExecution ();
			}
			else
			{
				this.Assign (parser);
			}

			parser.PushCommand (this);
		}

		public override void ProcessEnd(ScriptParser parser)
		{
			if (this.broken || ++this.index >= this.items.Count)
			{
				return;
			}

			this.Assign (parser);
			parser.Seek (this.start);
			parser.PushCommand (this);
		}

		public override void ProcessBreak(ScriptParser parser)
		{
			this.broken = true;
		}

		protected override string GetRegexSource()
		{
			return "foreach " + Token + " in " + TokenOrString + @"\s*$";
		}

		private void Assign(ScriptParser parser)
		{
			var parent = parser.DataProvider.GetVariableReference (this.Arguments[1], out string name);
			parent.SetChild (name, this.items[this.index]);
		}

		private static DataItem ToDataItem(object value)
		{
			if (value is KeyValuePair<string, DataItem> pair)
			{
				pair.Value.Name = pair.Value.Name ?? pair.Key;
				return pair.Value;
			}

			return value as DataItem ?? new DataItem (value);
		}

		private List<DataItem> items;
		private object start;
		private int index;
		private bool broken;
	}
}
