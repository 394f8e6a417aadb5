/*
 * Produces the outgoing invoice XML from an embedded template. Every "@keyword" is replaced by the
 * resolver's value, and the empty optional elements that blank values leave behind are removed.
 * The result is parsed once to prove it is well formed before it is returned.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace Quanotra.PayNetTool
{
    /// <summary>
    /// Cette classe est utilisée (entre autres) par Crésus Factures.
    /// Elle permet de générer un document XML de factures directement
    /// aux normes PayNet, c'est-à-dire pour envoi à la poste.
    /// </summary>
    public static class XmlInvoiceProducer
    {
        public static string Generate(XmlInvoiceResolver resolver)
        {
            // 1. Generate the XML from the template

            var xml = XmlInvoiceProducer.ProcessTemplate(x => resolver.Resolve(x));

            // 2. Validate the XML content

            XmlInvoiceProducer.ValidateXml(xml);

            // 3. Done
            
            return xml;
        }

        /// <summary>
        /// Order matters here. Empty Line-70 and Line-35 pairs are first collapsed to self-closing
        /// tags, so both forms are then dropped by the same replacement. Empty GENERAL-INFO and an
        /// empty Base64 container are removed too.
        /// </summary>
        public static string ProcessTemplate(Func<string, string> resolver)
        {
            return XmlInvoiceProducer.ApplyTransform(XmlInvoiceProducer.ReadXmlInvoiceTemplate(), resolver)
                .Replace("<Line-70></Line-70>", "<Line-70/>")
                .Replace("<Line-35></Line-35>", "<Line-35/>")
                .Replace("<Line-70/>", "")
                .Replace("<Line-35/>", "") // We have to cleanup erroneous <Line-NN/></Line-NN>
                .Replace("<GENERAL-INFO></GENERAL-INFO>", "")
                .Replace("<Back-Pack-Container Encode=\"Base64\"></Back-Pack-Container>", "")
                ;
        }

        /// <summary>
        /// Only well-formedness is checked, since no validation type is set. With no XmlResolver,
        /// an external DTD is not fetched. Any error surfaces as an exception from Generate.
        /// </summary>
        private static void ValidateXml(string result)
        {
            var settings = new XmlReaderSettings()
            {
                DtdProcessing = DtdProcessing.Parse,
                XmlResolver = null,
            };

            using (var xmlReader = XmlReader.Create(new MemoryStream(Encoding.UTF8.GetBytes(result)), settings))
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlReader);
            }
        }


        private static string ApplyTransform(string template, Func<string, string> resolver)
        {
            var builder = new StringBuilder();

            int pos = 0;

            while (true)
            {
                var index = template.IndexOf('@', pos);

                if (index < 0)
                {
                    break;
                }

                builder.Append(template.Substring(pos, index - pos));

                var i = index;

                for (; i < template.Length; i++)
                {
                    var c = template[i];

                    if (char.IsWhiteSpace(c) || c == '<' || c == '"')
                    {
                        break;
                    }
                }

                var keyword = template.Substring(index, i - index);

                // Substituted text is not scanned again, so an '@' inside a value stays literal.
                // An unknown keyword makes the resolver throw.
                builder.Append(resolver(keyword));

                pos = i;
            }

            builder.Append(template.Substring(pos));

            return builder.ToString();
        }

        /// <summary>
        /// If the resource name is not embedded, the stream is null and the StreamReader
        /// constructor throws.
        /// </summary>
        private static string ReadXmlInvoiceTemplate()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = "Quanotra.PayNetTool.Xml.Invoice.xml";

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
