/*
 * Base for service replies, giving access to the optional ResponseContext element of the reply
 * XML.
 */
using System.Xml.Linq;


namespace Quanotra.Brirelio.Model
{
    public abstract class ServiceResponse : SdService
    {
        public ServiceResponse(XDocument document)
            : base(document)
        {
        }

        public ServiceResponse(XDocument document, BrirelioVersion version)
            : base(document, version)
        {
        }

        /// <summary>
        /// Builds a new ResponseContext wrapper on each read, or returns null when the element is
        /// missing.
        /// </summary>
        public ResponseContext ResponseContext
        {
            get
            {
                var contextElement = this.Element(SdcTag.ResponseContext);
                if (contextElement != null)
                {
                    return new ResponseContext(contextElement, this.Version);
                }
                return null;
            }
        }
    }
}
