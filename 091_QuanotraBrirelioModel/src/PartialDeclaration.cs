/*
 * Model over a PartialDeclaration element with no accessors of its own. AddresseeContext creates
 * it with its version only before V4, and it declares PartialDeclaration as the allowed root tag.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quanotra;

namespace Quanotra.Brirelio.Model
{
    public class PartialDeclaration : SdModel
    {
        public PartialDeclaration(XElement element): base(element)
        {
        }

        public PartialDeclaration(XElement element, BrirelioVersion version) : base(element, version)
        {
        }

        protected override IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.PartialDeclaration;
            }
        }
    }
}
