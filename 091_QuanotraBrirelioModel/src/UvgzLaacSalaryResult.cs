/*
 * Salary result for the UvgzLaac domain built on UnderConstructionSalaryResult. It only fixes the
 * domain id and accepts just an UvgzLaac root, leaving everything else to the base.
 */
using Quanotra;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    public class UvgzLaacSalaryResult : UnderConstructionSalaryResult
    {
        public UvgzLaacSalaryResult(XElement element) : base(element) { }
        public UvgzLaacSalaryResult(XElement element, BrirelioVersion version) : base(element, version) { }

        public override DomainId DomainId
        {
            get { return DomainId.UvgzLaac; }
        }

        protected override IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.UvgzLaac;
            }
        }
    }
}
