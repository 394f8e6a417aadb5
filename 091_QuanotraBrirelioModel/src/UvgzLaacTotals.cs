/*
 * Wraps a UvgzLaacTotals element as one insurance entry in SalaryTotals. Its receiver combines the
 * fixed UvgzLaac domain with the institution reference attribute read from the element.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model {
    public sealed class UvgzLaacTotals : SdModel, IInsuranceTotals {
        
        public UvgzLaacTotals(XElement element) : base(element) { }
        public UvgzLaacTotals(XElement element, BrirelioVersion version) : base(element, version) { }

        public override void AssertValid() { }

        public ReceiverId ReceiverId {
            get { return new ReceiverId(DomainId, InstitutionIdRef); }
        }

        public DomainId DomainId {
            // The name binds to the enum type here, so this returns a constant rather than calling
            // itself.
            get { return DomainId.UvgzLaac; }
        }

        protected override IEnumerable<SdTag> AllowedSdRootTags {
            get {
                yield return SdTag.UvgzLaacTotals;
            }
        }

        private string InstitutionIdRef {
            get { return (string)Attribute(SdAttribute.InstitutionIdRef); }
        }
    }
}
