/*
 * Serves as the base for EBICS XML messages. It captures the session, its configuration and its
 * product at construction, and holds an XDocument that subclasses fill, either by serializing
 * request objects with SerializeObject or by loading a response. Document must be set before
 * GetXmlPayload, ToByteArray or tracing reads it. GetXmlPayload writes indented UTF-8 that
 * includes the declaration; ToByteArray leaves out the declaration and compacts self-closing tags.
 * Trace hands the whole element to the configuration's trace manager.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Core.Helpers;
using Quanotra.Ebics.Core.Interfaces;
using Quanotra.Ebics.V24.Core.Defaults;

namespace Quanotra.Ebics.V24.Core.Xml
{
    public abstract class DefaultEbicsRootElement : IEbicsRootElement
    {
        private readonly EbicsCoreSession session;
        private readonly IConfiguration configuration;
        private XDocument document;
        private readonly Product product;

        public DefaultEbicsRootElement(EbicsCoreSession session)
        {
            this.session = session;
            // With a null session, configuration and product are null too, and Trace then throws
            // NullReferenceException.
            this.configuration = this.session?.Configuration;
            this.product = this.session?.Product;
        }

        #region Serialization

        /// <summary>
        /// The prefix is bound to the XML-DSig namespace, so signature elements in the request
        /// serialize as "ds:..." by default.
        /// </summary>
        public XDocument SerializeObject(object request, string prefix = "ds")
        {
            using (var stringWriter = new System.IO.StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(stringWriter, XmlSerialization.WriterSettings))
                {
                    var namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    namespaces.Add(prefix, "http://www.w3.org/2000/09/xmldsig#");

                    var serializer = new System.Xml.Serialization.XmlSerializer(request.GetType());
                    serializer.Serialize(xmlWriter, request, namespaces);

                    // The serialized text is parsed again, so callers get a LINQ to XML tree they
                    // can edit or sign.
                    return XDocument.Parse(stringWriter.ToString());
                }
            }
        }

        public T DeserializeXml<T>(XDocument request) where T : class, new()
        {
            using (var stream = new System.IO.MemoryStream())
            {
                request.Save(stream);
                // Rewinds after Save; without this the reader would start at the end of the stream
                // and find no content.
                stream.Seek(0, System.IO.SeekOrigin.Begin);

                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                var settings = new XmlReaderSettings()
                {
                    IgnoreWhitespace = true
                };
                using (var reader = XmlReader.Create(stream, settings))
                {
                    return serializer.Deserialize(reader) as T;
                }
            }
        }

        #endregion

        #region IEbicsRootElement Members

        public byte[] GetXmlPayload()
        {
            var stream = new System.IO.MemoryStream();
            // UTF8Encoding(false) writes no byte-order mark, so the payload starts directly with
            // the XML declaration.
            var settings = new XmlWriterSettings() { Indent = true, Encoding = new UTF8Encoding(false) };
            using (var writer = XmlWriter.Create(stream, settings))
            {
                this.Document.WriteTo(writer);
            }
            return stream.ToArray();
        }

        public XDocument Document
        {
            get { return this.document; }
            set { this.document = value; }
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to add checks.
        /// </summary>
        public virtual void Validate() { }

        public void Trace()
        {
            this.configuration.TraceManager.Trace(this);
        }

        #endregion

        public byte[] ToByteArray()
        {
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.OmitXmlDeclaration = true;
            settings.Indent = true;

            try
            {
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    this.Document.WriteTo(writer);
                }
            }
            catch (Exception ex)
            {
                // Any write failure surfaces as a plain Exception that carries only the original
                // message.
                throw new Exception(ex.Message);
            }

            var content = stream.ToArray();
            // Removes the space before self-closing tags, so "<a />" becomes "<a/>"; the text is
            // then encoded back to UTF-8 with no BOM.
            var str = UTF8Encoding.UTF8.GetString(content, 0, content.Length).Replace(" />", "/>");
            return UTF8Encoding.UTF8.GetBytes(str);
        }

        public static string GenerateName(OrderType prefix)
        {
            // The name is the enum name followed by the output of Utils.SecureRandom.Next(), for
            // example "FDL" plus digits.
            return prefix.ToString() +  Utils.SecureRandom.Next();
        }

        public static string GenerateName(string prefix)
        {
            return prefix +  Utils.SecureRandom.Next();
        }

        public EbicsCoreSession Session => this.session;
        public IConfiguration Configuration => this.configuration;
        public Product Product => this.product;
    }
}
