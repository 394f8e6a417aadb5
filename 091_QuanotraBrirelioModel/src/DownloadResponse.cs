/*
 * Base for responses to download requests, reading an optional SalaryResult element from the
 * response XML.
 */
using System.Xml.Linq;


namespace Quanotra.Brirelio.Model
{
    public abstract class DownloadResponse : ServiceResponse
    {
        public DownloadResponse(XDocument document)
            : base(document)
        {
        }

        public DownloadResponse(XDocument document, BrirelioVersion version)
            : base(document, version)
        {
        }

        /// <summary>
        /// Builds a new SalaryResult wrapper on each read, or returns null when there is no such
        /// element.
        /// </summary>
        public SalaryResult SalaryResult
        {
            get
            {
                var salaryResult = this.Element(SdcTag.SalaryResult);
                if (salaryResult != null)
                {
                    return new SalaryResult(salaryResult, this.Version);
                }
                return null;
            }
        }
    }
}
