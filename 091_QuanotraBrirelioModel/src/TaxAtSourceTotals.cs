/*
 * Reads tax-at-source totals from XML. TaxAtSourceTotalsConsumer exposes a month total, any
 * correction months and a year total as typed wrappers that share its Version. TaxAtSourceTotals
 * adds the identity that SalaryTotals needs: a receiver built from the fixed tax-at-source domain
 * and the element's institution reference attribute.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model {
    public class TaxAtSourceTotalsConsumer : SdModel
    {
        public TaxAtSourceTotalsConsumer(XElement element) : base(element) { }
        public TaxAtSourceTotalsConsumer(XElement element, BrirelioVersion version) : base(element, version) { }

        public TaxAtSourceTotalsMonth TotalMonth {
            get {
                var element = Element(SdTag.TotalMonth);
                // Returns null when TotalMonth is absent, like TotalYear below.
                return element == null ? null : new TaxAtSourceTotalsMonth(element, Version);
            }
        }

        public IEnumerable<TaxAtSourceTotalsCorrectionMonth> CorrectionMonth {
            // The sequence is projected lazily, so each enumeration builds fresh wrappers. An
            // empty sequence means there are no correction months.
            get { return Elements(SdTag.CorrectionMonth).Select(e => new TaxAtSourceTotalsCorrectionMonth(e, Version)); }
        }

        public TaxAtSourceTotalsPeriod TotalYear {
            get {
                var element = Element(SdTag.TotalYear);
                return element == null ? null : new TaxAtSourceTotalsPeriod(element, Version);
            }
        }

        /// <summary>
        /// This base restricts roots through the SdcTag set, while the derived class restricts them
        /// through SdTag.
        /// </summary>
        protected override IEnumerable<SdcTag> AllowedSdcRootTags {
            get { yield return SdcTag.TaxAtSource; }
        }
    }

    public sealed class TaxAtSourceTotals : TaxAtSourceTotalsConsumer, IInstitutionTotals {
        
        public TaxAtSourceTotals(XElement element) : base(element) { }
        public TaxAtSourceTotals(XElement element, BrirelioVersion version) : base(element, version) { }

        public override void AssertValid() { }

        public ReceiverId ReceiverId {
            get { return new ReceiverId(DomainId, InstitutionIdRef); }
        }

        public DomainId DomainId {
            // DomainId here resolves to the enum type, not to this property, so the value is
            // always the TaxAtSource member.
            get { return DomainId.TaxAtSource; }
        }

        protected override IEnumerable<SdTag> AllowedSdRootTags {
            get {
                yield return SdTag.TaxAtSourceTotals;
            }
        }

        private string InstitutionIdRef {
            get { return (string)Attribute(SdAttribute.InstitutionIdRef); }
        }
    }
}
