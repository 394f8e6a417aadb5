/*
 * Base for request and response types that own a whole XDocument rather than a single element. A
 * new instance gets a fresh root named for its tag and version, while an existing document is
 * wrapped as it is. GetResponseDocument validates this document, serializes it with AsRequest,
 * sends it, then parses and validates the reply.
 */
using Quanotra;
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    public abstract class SdService : SdModel
    {
        protected SdService(BrirelioVersion version, SdTag tag) : this(new XElement(XmlTag.XName(tag, version))) { }
        protected SdService(BrirelioVersion version, SdcTag tag) : this(new XElement(XmlTag.XName(tag, version))) { }
        protected SdService(BrirelioVersion version, SdstTag tag) : this(new XElement(XmlTag.XName(tag, version))) { }

        /// <summary>
        /// The version given to the public constructors only names the new element. The version
        /// passed on is read back from that element.
        /// </summary>
        private SdService(XElement root) : this(root, XmlNamespaces.Version(root)) { }

        private SdService(XElement root, BrirelioVersion version) : base(root, version)
        {
            // new XDocument would copy an element that already has a parent, leaving SdModel bound
            // to a different element than the one the document holds.
            if (root.Parent != null)
            {
                throw new InvalidOperationException("Cannot convert non root element to XDocument");
            }
            this.document = new XDocument(root);
        }

        protected SdService(XDocument document) : this(document, XmlNamespaces.Version(document.Root)) { }

        protected SdService(XDocument document, BrirelioVersion version) : base(document.Root, version)
        {
            this.document = document;
        }

        public abstract Func<XDocument, SdService> Factory { get; }

        public XDocument Document
        {
            get { return this.document; }
        }

        public string AsRequest()
        {
            // Serializes on one line without indentation. XDocument.ToString leaves out the XML
            // declaration.
            return this.Document.ToString(SaveOptions.DisableFormatting);
        }

        public XDocument CloneDocument()
        {
            return new XDocument(this.Document);
        }

        public void Validate()
        {
            XExtensions.ValidateEx(this.document, BrirelioSchema.Get(this.Version), null);
        }

        public XDocument GetResponseDocument(IBrirelioWebService webService)
        {
            this.Validate();
            string response = webService.Call(this.AsRequest());
            // A null reply from the service gives a null document instead of a parse error.
            if (response == null)
            {
                return null;
            }
            var doc = XDocument.Parse(response);
            BrirelioSchemaExtensions.Validate(doc, this.Version);
            return doc;
        }

        private readonly XDocument document;
    }
}
