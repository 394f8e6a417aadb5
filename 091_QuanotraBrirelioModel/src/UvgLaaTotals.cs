/*
 * Wraps a UvgLaaTotals element as one insurance entry in SalaryTotals. Its receiver pairs the
 * fixed UvgLaa domain with the element's institution reference attribute, read as a string.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model {
    public sealed class UvgLaaTotals : SdModel, IInsuranceTotals {
        
        public UvgLaaTotals(XElement element) : base(element) { }
        public UvgLaaTotals(XElement element, BrirelioVersion version) : base(element, version) { }

        public override void AssertValid() { }

        public ReceiverId ReceiverId {
            get { return new ReceiverId(DomainId, InstitutionIdRef); }
        }

        public DomainId DomainId {
            // Resolves to the enum member, not to a recursive call of this property.
            get { return DomainId.UvgLaa; }
        }

        protected override IEnumerable<SdTag> AllowedSdRootTags {
            get {
                yield return SdTag.UvgLaaTotals;
            }
        }

        private string InstitutionIdRef {
            get { return (string)Attribute(SdAttribute.InstitutionIdRef); }
        }
    }
}
