/*
 * Helpers for building pain.001 elements in the namespace of the chosen ISO specification.
 * SetXmlNamespace sets a shared static namespace that every later GetXName and GetXElement call
 * uses, so it must be called before a document's elements are created. The attribute helpers
 * supply the root's namespace and schema attributes for Epc or Six.
 */
using System.Linq;
using System.Xml.Linq;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Business.Implementation.Payment.Generation
{
    internal static class XmlExtensions
    {
        private static readonly string xsiAttributeValue = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly string sixSchemaLocationAttributeValue = "http://www.six-interbank-clearing.com/de/pain.001.001.03.ch.02.xsd";
        private static readonly string epcSchemaLocationAttributeValue = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03";

        /// <summary>
        /// Mutable static state shared by all callers. It starts as the Six namespace and keeps
        /// whatever the last SetXmlNamespace call chose.
        /// </summary>
        private static XNamespace xmlNamespace = (XNamespace)sixSchemaLocationAttributeValue;

        public static XName GetXName(this string name)
        {
            return xmlNamespace + name;
        }

        public static XElement GetXElement(this string name, params object[] content)
        {
            // An element whose content items are all null or blank yields null. LINQ to XML
            // ignores a null child when it is added, so empty optional fields are left out of the
            // document.
            if (content == null || string.IsNullOrWhiteSpace(content.ToString()) || content.All(e => e == null || string.IsNullOrWhiteSpace(e.ToString())))
            {
                return null;
            }

            return new XElement(
                name.GetXName(),
                content.Select(
                elem =>
                {
                    if (elem is string)
                    {
                        // String content is canonicalized through SwiftUtils; other content, such
                        // as nested elements or attributes, is passed through.
                        return new SwiftUtils().Canonicalize(elem as string);
                    }

                    return elem;
                }).ToArray());
        }

        public static void SetXmlNamespace(IsoSpecifications? isoSpecifications)
        {
            if (isoSpecifications.HasValue && isoSpecifications.Value == IsoSpecifications.Epc)
            {
                xmlNamespace = (XNamespace)epcSchemaLocationAttributeValue;
            }
            else
            {
                xmlNamespace = (XNamespace)sixSchemaLocationAttributeValue;
            }
        }

        public static XAttribute GetXsiAttribute(IsoSpecifications? isoSpecifications)
        {
            // Epc documents declare no xsi prefix; a null attribute is skipped when it is added to
            // an element.
            if (isoSpecifications.HasValue && isoSpecifications.Value == IsoSpecifications.Epc)
            {
                return null;
            }

            return new XAttribute(XNamespace.Xmlns + "xsi", xsiAttributeValue);
        }

        public static XAttribute GetSchemaLocationAttribute(IsoSpecifications? isoSpecifications)
        {
            if (isoSpecifications.HasValue && isoSpecifications.Value == IsoSpecifications.Epc)
            {
                return new XAttribute("xmlns", epcSchemaLocationAttributeValue);
            }

            // Six documents get an xsi:schemaLocation value that pairs the namespace with the xsd
            // file name, separated by two spaces.
            return new XAttribute(
                XNamespace.Get(xsiAttributeValue) + "schemaLocation",
                sixSchemaLocationAttributeValue + "  pain.001.001.03.ch.02.xsd");
        }
    }
}
