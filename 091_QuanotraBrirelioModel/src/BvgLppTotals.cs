/*
 * Wraps a BvgLppTotals root element and names its receiver by pairing the fixed DomainId.BvgLpp
 * with the root's InstitutionId attribute. AssertValid runs only the base root-tag check.
 */
using Quanotra.Diagnostics;
using System.Collections.Generic;
using System.Xml.Linq;

using static Quanotra.XExtensions;

namespace Quanotra.Brirelio.Model
{
    public sealed class BvgLppTotals : SdModel, IInsuranceTotals
    {
        public BvgLppTotals(XElement element) : base(element) { }
        public BvgLppTotals(XElement element, BrirelioVersion version) : base(element, version) { }

        public override void AssertValid()
        {
            base.AssertValid();
        }

        public ReceiverId ReceiverId => new ReceiverId(DomainId, InstitutionIdRef);
        public DomainId DomainId => DomainId.BvgLpp;

        protected override IEnumerable<SdTag> AllowedSdRootTags
        {
            get
            {
                yield return SdTag.BvgLppTotals;
            }
        }

        /// <summary>
        /// A missing attribute casts to a null string instead of throwing, and ReceiverId passes
        /// that null on.
        /// </summary>
        private string InstitutionIdRef => (string)Attribute(SdAttribute.InstitutionId);
    }
}
