/*
 * Reads an AhvAvsTotals element. The amounts come from AhvAvsTotalsConsumer, and this class adds a
 * ReceiverId built from the fixed DomainId.AhvAvs and the root's InstitutionId attribute.
 */
using Quanotra.Diagnostics;
using System.Collections.Generic;
using System.Xml.Linq;

using static Quanotra.XExtensions;

namespace Quanotra.Brirelio.Model
{
    public sealed class AhvAvsTotals : AhvAvsTotalsConsumer, IInsuranceTotals
    {
        public AhvAvsTotals(XElement element) : base(element) { }
        public AhvAvsTotals(XElement element, BrirelioVersion version) : base(element, version) { }

        public override void AssertValid()
        {
            base.AssertValid();
        }

        public ReceiverId ReceiverId => new ReceiverId(DomainId, InstitutionIdRef);
        public DomainId DomainId => DomainId.AhvAvs;

        protected override IEnumerable<SdTag> AllowedSdRootTags
        {
            get
            {
                yield return SdTag.AhvAvsTotals;
            }
        }

        /// <summary>
        /// Casting the XAttribute to string gives null when the attribute is absent, so ReceiverId
        /// then holds a null id.
        /// </summary>
        private string InstitutionIdRef => (string)Attribute(SdAttribute.InstitutionId);
    }
}
