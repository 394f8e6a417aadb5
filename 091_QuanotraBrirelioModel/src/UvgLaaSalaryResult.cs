/*
 * Salary result for the UvgLaa domain built on UnderConstructionSalaryResult. It only fixes the
 * domain id and accepts just an UvgLaa root, leaving everything else to the base.
 */
using Quanotra;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    public class UvgLaaSalaryResult : UnderConstructionSalaryResult
    {
        public UvgLaaSalaryResult(XElement element) : base(element) { }
        public UvgLaaSalaryResult(XElement element, BrirelioVersion version) : base(element, version) { }

        public override DomainId DomainId
        {
            get { return DomainId.UvgLaa; }
        }

        protected override IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.UvgLaa;
            }
        }
    }
}
