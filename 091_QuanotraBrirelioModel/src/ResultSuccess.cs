using Quanotra;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    /// <summary>
    /// Success
    /// 
    /// MENavTypes.xsd:
    /// [element] Success
    /// 
    /// DOC:
    /// Contains an acknowledgement of success. Further requests to the
    /// sender must acknowledge the fact that this information was transmitted
    /// successfully.
    /// </summary>
    public class ResultSuccess : ResultStatus, IResultSuccess
    {
        /// <summary>
        /// Generic Success status without the domain-specific children of the tax-at-source
        /// variant.
        /// </summary>
        public ResultSuccess(XElement element) : base(element) { }
        public ResultSuccess(XElement element, BrirelioVersion version) : base(element, version) { }

        protected override IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.Success;
            }
        }
    }
}
