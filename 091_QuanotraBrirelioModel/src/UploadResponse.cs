/*
 * Base for replies to uploads, adding access to the job key the service returns.
 */
using System.Xml.Linq;


namespace Quanotra.Brirelio.Model
{
    public abstract class UploadResponse : ServiceResponse
    {
        public UploadResponse(XDocument document)
            : base(document)
        {
        }

        public UploadResponse(XDocument document, BrirelioVersion version)
            : base(document, version)
        {
        }

        /// <summary>
        /// Returns the text of the JobKey element through an explicit string conversion.
        /// </summary>
        public string JobKey
        {
            get
            {
                return (string)this.Element(SdcTag.JobKey);
            }
        }
    }
}
