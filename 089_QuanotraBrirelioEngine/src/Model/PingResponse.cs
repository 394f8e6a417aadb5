/*
 * Wraps the XML reply to a Ping, accepting only a PingResponse root, and exposes the
 * SystemDateTime it carries. Load and Parse read the XML and hand it to the one-argument
 * constructor.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
    /// <summary>
    /// The <c>PingResponse</c> class represents a transmission item response for
    /// a ping response.
    /// </summary>
    public class PingResponse : SdService
    {
        public static PingResponse Load(string uri)
        {
            return new PingResponse(XDocument.Load(uri));
        }

        public static PingResponse Load(TextReader textReader)
        {
            return new PingResponse(XDocument.Load(textReader));
        }

        public static PingResponse Parse(string text)
        {
            return new PingResponse(XDocument.Parse(text));
        }

        public PingResponse(XDocument document)
            : base(document) { }

        public PingResponse(XDocument document, BrirelioVersion version)
            : base(document, version) { }

        public override System.Func<XDocument, SdService> Factory
        {
            // Returns a delegate that builds a PingResponse from a document through the
            // one-argument constructor.
            get { return doc => new PingResponse(doc); }
        }

        /// <summary>
        /// Gets the system date time.
        /// </summary>
        public System.DateTime SystemDateTime
        {
            get
            {
                // Unlike Ping's nullable SystemDateTime, this cast is non-nullable, so a reply
                // without the element throws ArgumentNullException instead of returning null.
                return (System.DateTime)this.Element(SdstTag.SystemDateTime);
            }
        }

        protected override IEnumerable<SdstTag> AllowedSdstRootTags
        {
            get
            {
                yield return SdstTag.PingResponse;
            }
        }
    }
}
