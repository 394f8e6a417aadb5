/*
 * Statistic model over a Statistic root element whose receiver is fixed. DomainId is always the
 * Statistic domain and ReceiverId wraps that domain, so neither reads anything from the XML.
 */
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Model
{
    public class CompanyStatistic : SdModel
    {
        public CompanyStatistic(System.Xml.Linq.XElement element): base(element)
        {
        }

        public CompanyStatistic(System.Xml.Linq.XElement element, BrirelioVersion version) : base(element, version)
        {
        }

        public ReceiverId ReceiverId
        {
            // A new ReceiverId is built on each read.
            get { return new ReceiverId(DomainId); }
        }

        public DomainId DomainId
        {
            get { return DomainId.Statistic; }
        }

        protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
        {
            get
            {
                yield return SdTag.Statistic;
            }
        }
    }
}
