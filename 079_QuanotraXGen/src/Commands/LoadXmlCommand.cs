/*
 * Loads an XML file, whose path comes from evaluating the command's argument, and makes it the XML
 * producer's document, unless execution is disabled.
 */
using System.Xml.Linq;
using System.Linq;


namespace Quanotra.XGen.Commands
{
	public sealed class LoadXmlCommand : BaseCommand
	{
		public override void Execute(ScriptParser parser, ScriptSourceLine line)
		{
			if (!parser.IsExecutionDisabled)
			{
				string filename = parser.DataProvider.EvalExpression(this.Arguments[1], false).TextValue;
				var document = XDocument.Load(filename);

				parser.XmlProducer.ReplaceDocument(document);
			}
		}

		protected override string GetRegexSource()
		{
			return "load xml from (?:file )?" + TokenOrString + @"\s*$";
		}
	}
}
