/*
 * Wraps a result-status element and accepts it only when its root is the
 * CompletionReleaseIsMissing tag, leaving all reading to ResultStatus. The second constructor
 * takes the version explicitly instead of reading it from the element.
 */
using Quanotra;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
    /// <summary>
    /// Dieser Typ bzw. dessen Instanzen stehen für SDTags und SDCTags.
    /// </summary>
    public class CompletionReleaseIsMissing : ResultStatus, ICompletionReleaseIsMissing
    {
        public CompletionReleaseIsMissing(XElement element) : base(element) { }
        public CompletionReleaseIsMissing(XElement element, BrirelioVersion version) : base(element, version) { }

        protected override IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.CompletionReleaseIsMissing;
            }
        }
    }
}
