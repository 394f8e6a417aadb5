/*
 * Builds pain.001 elements in a namespace held in one static field that every caller shares, so
 * SetXmlNamespace changes it for all later GetXElement calls. Check always validates against the
 * Swiss root name and schema, whatever namespace the field holds.
 */
namespace Quanotra.Pain.Generator.Tools
{
    using System.Xml.Linq;

    /// <summary>
    /// Builds pain.001 elements in the current namespace (Swiss by default) and validates the Swiss
    /// documents.
    /// </summary>
    public static class XmlPain001
    {
        public const string SwissNamespace = "http://www.six-interbank-clearing.com/de/pain.001.001.03.ch.02.xsd";

        public static void SetXmlNamespace(string uri)
        {
            XmlPain001.xmlNamespace = XNamespace.Get(uri);
        }

        public static XElement GetXElement(string name, params object[] content)
        {
            return new XElement(XmlPain001.xmlNamespace + name, content);
        }

        public static void Check(XDocument document)
        {
            Tools.Validate(document, XNamespace.Get(XmlPain001.SwissNamespace) + "Document", "Quanotra.Pain.Generator.Schemas.pain.001.001.03.ch.02.xsd");
        }

        /// <summary>
        /// Starts as the Swiss namespace, converted implicitly from the string.
        /// </summary>
        private static XNamespace xmlNamespace = XmlPain001.SwissNamespace;
    }
}
