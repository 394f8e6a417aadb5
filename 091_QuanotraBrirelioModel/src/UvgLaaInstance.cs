using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{

        /// <summary>
        /// One plain UVG/LAA institution entry; Suva entries use SuvaInstance instead, under their
        /// own root tag.
        /// </summary>
        public class UvgLaaInstance : CommonInsuranceInstance, IUvgLaaInstance
        {
                /// <param name="element">
                /// This should be a subelement of a common:Insurances or a common:Institutions element.
                /// </param>
                public UvgLaaInstance(XElement element) :
                        base(element)
                {
                }

                /// <param name="element">
                /// This should be a subelement of a common:Insurances or a common:Institutions element.
                /// </param>
                public UvgLaaInstance(XElement element, BrirelioVersion version) :
                        base(element, version)
                {
                }


                public override DomainId DomainId
                {
                        get
                        {
                                return DomainId.UvgLaa;
                        }
                }

                /// <summary>
                /// The element must have either this Sd root tag or the Sdc institution tag.
                /// </summary>
                protected override IEnumerable<SdTag> AllowedSdRootTags
                {
                        get
                        {
                                yield return SdTag.UvgLaa;
                        }
                }
                protected override IEnumerable<SdcTag> AllowedSdcRootTags
                {
                        get
                        {
                                yield return SdcTag.Institution;
                        }
                }
        }
}
