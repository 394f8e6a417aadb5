/*
 * Same totals as TaxAtSourceTotalsBase, but only a TotalMonth root is accepted instead of the
 * base's three root tags.
 */
using Quanotra;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    public class TaxAtSourceTotalsMonth : TaxAtSourceTotalsBase
    {
        public TaxAtSourceTotalsMonth(XElement element) : base(element) { }
        public TaxAtSourceTotalsMonth(XElement element, BrirelioVersion version) : base(element, version) { }
        protected override IEnumerable<SdTag> AllowedSdRootTags
        {
            get
            {
                yield return SdTag.TotalMonth;
            }
        }
    }
}
