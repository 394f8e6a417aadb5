using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Base.Implementation.Utils
{
    internal sealed class XmlUtils : IXmlUtils
    {
        /// <summary>
        /// Writes the document with its declaration saying UTF-8, without a byte order mark.
        /// </summary>
        public string MakeUtf8String(XDocument document)
        {
            using var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
            {
                document.Save(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public void Validate(XDocument document, string schema, string targetNamespace)
        {
            var schemas = new XmlSchemaSet();
            schemas.Add(targetNamespace, XmlReader.Create(new StringReader(schema)));
            // Throws XmlSchemaValidationException at the first error.
            document.Validate(schemas, null);
        }
    }
}
