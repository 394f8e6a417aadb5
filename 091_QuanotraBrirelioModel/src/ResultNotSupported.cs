/*
 * Wraps a NotSupported status element and accepts only that root tag. Everything else it exposes
 * comes from ResultStatus. The version is read from the element unless the second constructor is
 * given one.
 */
using Quanotra;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    /// <summary>
    /// NotSupported
    /// 
    /// MENavTypes.xsd:
    /// [element] NotSupported
    /// 
    /// DOC:
    /// Notification of notsupported specifications.
    /// </summary>
    public class ResultNotSupported : ResultStatus, IResultNotSupported
    {
        public ResultNotSupported(XElement element) : base(element) { }
        public ResultNotSupported(XElement element, BrirelioVersion version) : base(element, version) { }

        protected override IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.NotSupported;
            }
        }
    }
}
