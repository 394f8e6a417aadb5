/*
 * Same totals as TaxAtSourceTotalsBase, but only a TotalYear root is accepted instead of the
 * base's three root tags.
 */
using Quanotra;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    public class TaxAtSourceTotalsPeriod : TaxAtSourceTotalsBase
    {
        public TaxAtSourceTotalsPeriod(XElement element) : base(element) { }
        public TaxAtSourceTotalsPeriod(XElement element, BrirelioVersion version) : base(element, version) { }
        protected override IEnumerable<SdTag> AllowedSdRootTags
        {
            get
            {
                yield return SdTag.TotalYear;
            }
        }
    }
}
