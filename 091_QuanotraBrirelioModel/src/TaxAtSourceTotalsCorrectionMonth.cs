/*
 * Same totals as TaxAtSourceTotalsBase, but the root must be a CorrectionMonth element. This
 * narrows the base, which also allows TotalMonth and TotalYear.
 */
using Quanotra;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    public class TaxAtSourceTotalsCorrectionMonth : TaxAtSourceTotalsBase
    {
        public TaxAtSourceTotalsCorrectionMonth(XElement element) : base(element) { }
        public TaxAtSourceTotalsCorrectionMonth(XElement element, BrirelioVersion version) : base(element, version) { }
        protected override IEnumerable<SdTag> AllowedSdRootTags
        {
            get
            {
                yield return SdTag.CorrectionMonth;
            }
        }
    }
}
