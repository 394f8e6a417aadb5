/*
 * Builds a ping request for protocol version V3 or V4. Create picks the version either from an
 * explicit argument or from the namespace of a loaded document's root. The two private subclasses
 * keep the time in different places: V3 holds it in a field of the object, while V4 writes it into
 * the document's SystemDateTime element and reads it back from there. Load and Parse only parse
 * XML and hand over to Create, and GetResponse sends the request and wraps the reply as a
 * PingResponse.
 */
using Quanotra;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    /// <summary>
    /// Ping
    /// 
    /// STestTypes.xsd:
    /// [element] Ping
    /// 
    /// DOC:
    /// Ping Request
    /// </summary>
    public abstract class Ping : SdService
    {
        public static Ping Load(string uri, DateTime? systemDateTime = null)
        {
            var doc = XDocument.Load(uri);
            return Create(doc, systemDateTime);
        }

        public static Ping Load(TextReader textReader, DateTime? systemDateTime = null)
        {
            var doc = XDocument.Load(textReader);
            return Create(doc, systemDateTime);
        }

        public static Ping Parse(string text, DateTime? systemDateTime = null)
        {
            var doc = XDocument.Parse(text);
            return Create(doc, systemDateTime);
        }

        public static Ping Create(BrirelioVersion version, DateTime? systemDateTime = null)
        {
            switch (version)
            {
                // Any other version throws NotSupportedException. A null time is replaced by
                // DateTime.Now when the subclass is built.
                case BrirelioVersion.V3: return new V3(systemDateTime);
                case BrirelioVersion.V4: return new V4(systemDateTime);
            }
            throw new NotSupportedException();
        }

        public static Ping Create(XDocument document, DateTime? systemDateTime = null)
        {
            // XmlNamespaces.Version reads the version from the root element, so a document of
            // either version gets the matching subclass.
            return Ping.Create(document, XmlNamespaces.Version(document.Root), systemDateTime);
        }

        public static Ping Create(XDocument document, BrirelioVersion version, DateTime? systemDateTime = null)
        {
            switch (version)
            {
                case BrirelioVersion.V3: return new V3(document, systemDateTime);
                case BrirelioVersion.V4: return new V4(document, systemDateTime);
            }
            throw new NotSupportedException();
        }

        public override Func<XDocument, SdService> Factory
        {
            // Passes no time. A ping built through the factory therefore gets DateTime.Now for V3,
            // while V4 hands null to SetValue on the loaded document.
            get { return (doc) => Ping.Create(doc); }
        }

        public abstract DateTime SystemDateTime { get; }

        public PingResponse GetResponse(IBrirelioWebService webService)
        {
            return new PingResponse(this.GetResponseDocument(webService));
        }

        protected override IEnumerable<SdstTag> OrderedSdstTags
        {
            get
            {
                yield return SdstTag.SystemDateTime;
            }
        }

        protected override IEnumerable<SdstTag> AllowedSdstRootTags
        {
            get
            {
                yield return SdstTag.Ping;
            }
        }

        protected Ping(BrirelioVersion version) : base(version, SdstTag.Ping) { }
        protected Ping(XDocument document) : base(document) { }
        protected Ping(XDocument document, BrirelioVersion version) : base(document, version) { }

        private class V3 : Ping
        {
            public V3(DateTime? systemDateTime = null) : base(BrirelioVersion.V3)
            {
                // The time is held only in this field and is not written into the document by this
                // class. For the document constructor, any SystemDateTime already in the document
                // is not read either.
                this.time = systemDateTime ?? DateTime.Now;
            }

            public V3(XDocument document, DateTime? systemDateTime = null) : base(document, BrirelioVersion.V3)
            {
                this.time = systemDateTime ?? DateTime.Now;
            }

            public override DateTime SystemDateTime
            {
                get { return this.time; }
            }

            private readonly DateTime time;
        }
        
        private class V4 : Ping
        {
            public V4(DateTime? systemDateTime = null) : base(BrirelioVersion.V4)
            {
                this.SetValue(SdstTag.SystemDateTime, systemDateTime ?? DateTime.Now);
            }

            public V4(XDocument document, DateTime? systemDateTime = null) : base(document, BrirelioVersion.V4)
            {
                // Unlike the version constructor, a null time is not replaced by DateTime.Now
                // here. It goes to SetValue as it is.
                this.SetValue(SdstTag.SystemDateTime, systemDateTime);
            }

            public override DateTime SystemDateTime
            {
                get { return (DateTime)this.Element(SdstTag.SystemDateTime); }
            }
        }
    }
}
