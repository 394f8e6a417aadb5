/*
 * Model over a Workplace root element with no accessors of its own. It declares Workplace as the
 * allowed root tag and forwards the element and version to the base.
 */
namespace Quanotra.Brirelio.Model
{
    public class Workplace : SdModel
    {
        public Workplace(System.Xml.Linq.XElement element): base(element)
        {
        }

        public Workplace(System.Xml.Linq.XElement element, BrirelioVersion version) : base(element, version)
        {
        }

        protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
        {
            get
            {
                yield return SdTag.Workplace;
            }
        }
    }
}
