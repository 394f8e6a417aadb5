/*
 * Read-only wrapper for a ping reply document. It can be built from a URI, a reader, text or a
 * document, such as the one GetResponseDocument returns for a Ping.
 */
using Quanotra;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    /// <summary>
    /// PingResponse
    /// 
    /// STestTypes.xsd:
    /// [element] PingResponse
    /// 
    /// DOC:
    /// Ping Response
    /// </summary>
    public class PingResponse : SdService
    {
        public static PingResponse Load(string uri)
        {
            var doc = XDocument.Load(uri);
            return new PingResponse(doc);
        }

        public static PingResponse Load(TextReader textReader)
        {
            var doc = XDocument.Load(textReader);
            return new PingResponse(doc);
        }

        public static PingResponse Parse(string text)
        {
            var doc = XDocument.Parse(text);
            return new PingResponse(doc);
        }

        public PingResponse(XDocument document) : base(document) { }
        public PingResponse(XDocument document, BrirelioVersion version) : base(document, version) { }

        public override Func<XDocument, SdService> Factory
        {
            get { return (doc) => new PingResponse(doc); }
        }

        public DateTime SystemDateTime
        {
            // Read fresh from the document on each call. The target type is non-nullable, so the
            // cast cannot stand for a missing element.
            get { return (DateTime)this.Element(SdstTag.SystemDateTime); }
        }

        protected override IEnumerable<SdstTag> AllowedSdstRootTags
        {
            get
            {
                // Only a PingResponse root is accepted.
                yield return SdstTag.PingResponse;
            }
        }
    }
}
