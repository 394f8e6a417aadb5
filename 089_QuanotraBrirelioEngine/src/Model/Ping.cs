using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
    /// <summary>
    /// The <c>Ping</c> class represents a transmission item request for
    /// a ping request.
    /// </summary>
    public class Ping : SdService
    {
        public static Ping Load(string uri, System.DateTime? systemDateTime = null)
        {
            // The systemDateTime argument is applied after loading and passes null to the setter
            // when omitted.
            return new Ping(XDocument.Load(uri), systemDateTime);
        }

        public static Ping Load(TextReader textReader, System.DateTime? systemDateTime = null)
        {
            return new Ping(XDocument.Load(textReader), systemDateTime);
        }

        public static Ping Parse(string text, System.DateTime? systemDateTime = null)
        {
            return new Ping(XDocument.Parse(text), systemDateTime);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Ping"/> class.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="systemDateTime">The optional system date time.</param>
        public Ping(
            BrirelioVersion version,
            System.DateTime? systemDateTime = null)
            : base(version, SdstTag.Ping)
        {
            // Runs even when the argument is omitted, so null reaches the setter.
            this.SystemDateTime = systemDateTime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Ping"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="systemDateTime">The optional system date time.</param>
        public Ping(
            XDocument document,
            System.DateTime? systemDateTime = null) :
            base(document)
        {
            this.SystemDateTime = systemDateTime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Ping"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="version">The version.</param>
        /// <param name="systemDateTime">The optional system date time.</param>
        public Ping(
            XDocument document, BrirelioVersion version,
            System.DateTime? systemDateTime = null) :
            base(document, version)
        {
            this.SystemDateTime = systemDateTime;
        }

        public override System.Func<XDocument, SdService> Factory
        {
            // Builds from the document only, so null reaches the SystemDateTime setter.
            get { return doc => new Ping(doc); }
        }

        /// <summary>
        /// Gets the system date time.
        /// </summary>
        public System.DateTime? SystemDateTime
        {
            get
            {
                // Null when the element is absent. Throws FormatException for text that is not a
                // date-time.
                return (System.DateTime?)this.Element(SdstTag.SystemDateTime);
            }
            private set
            {
                this.SetValue(SdstTag.SystemDateTime, value);
            }
        }

        /// <summary>
        /// Sends the request to the Ping Web-Service and retrives the response.
        /// </summary>
        /// <param name="webService">The web service.</param>
        /// <returns>The response.</returns>
        public PingResponse GetResponse(BrirelioWebService webService)
        {
            // The reply is wrapped as a PingResponse, whose root must be PingResponse.
            return new PingResponse(this.GetResponseDocument(webService));
        }

        protected override IEnumerable<SdstTag> OrderedSdstTags
        {
            get
            {
                // SystemDateTime is the only ordered child element.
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
    }
}
