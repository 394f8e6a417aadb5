using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
    /// <summary>
    /// <c>DownloadResponse</c> is an abstract base class for responses resulting
    /// from requests for data, e.g. <see cref="GetResultFromDeclareSalary"/> and
    /// others.
    /// </summary>
    public abstract class DownloadResponse : ServiceResponse
    {
        public DownloadResponse(XDocument document)
            : base(document) { }

        public DownloadResponse(XDocument document, BrirelioVersion version)
            : base(document, version) { }

        /// <summary>
        /// Gets the salary result sent back from the Web-Service.
        /// </summary>
        public SalaryResult SalaryResult
        {
            get
            {
                // Null when the reply has no SalaryResult element.
                var element = this.Element(SdcTag.SalaryResult);

                if (element != null)
                {
                    return new SalaryResult(element, this.Version);
                }

                return null;
            }
        }
    }
}
