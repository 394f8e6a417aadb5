/*
 * Model over a Delegate root element with no accessors of its own. It only names the allowed root
 * tag and forwards the element and version to the base.
 */
namespace Quanotra.Brirelio.Model
{
    public class DelegateType : SdModel 
    {
        public DelegateType(System.Xml.Linq.XElement element): base(element)
        {
        }

        public DelegateType(System.Xml.Linq.XElement element, BrirelioVersion version) : base(element, version)
        {
        }

        protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
        {
            get
            {
                yield return SdTag.Delegate;
            }
        }
    }
}
