/*
 * Builds names in the fixed Swiss pain.002 namespace. Check validates a status report by first
 * requiring a Document root in that namespace and then the embedded pain.002 schema.
 */
namespace Quanotra.Pain.Generator.Tools
{
    using System.Xml.Linq;

    /// <summary>
    /// Names and validation of Swiss pain.002 status reports.
    /// </summary>
    public static class XmlPain002
    {
        public const string SwissNamespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd";

        public static XName GetName(string name)
        {
            return XNamespace.Get(XmlPain002.SwissNamespace) + name;
        }

        public static void Check(XDocument document)
        {
            Tools.Validate(document, XmlPain002.GetName("Document"), "Quanotra.Pain.Generator.Schemas.pain.002.001.03.ch.02.xsd");
        }
    }
}
