/*
 * Evaluates the tag once, then registers a listener with the XML producer that stores each element
 * passed to it under that tag.
 */
namespace Quanotra.XGen.Commands
{
	public class XmlTagCommand : BaseCommand
	{
		public override void Execute(ScriptParser parser, ScriptSourceLine line)
		{
			if (!parser.IsExecutionDisabled)
			{
				string tag = parser.DataProvider.EvalExpression(this.Arguments[1]).TextValue;

				parser.XmlProducer.RegisterElementListener (element => parser.XmlProducer.StoreElement (tag, element));
			}
		}

		protected override string GetRegexSource()
		{
			return "xml tag " + TokenOrString + @"\s*";
		}
	}
}
