using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
        /// <summary>
        /// One Suva institution entry: it inherits the UvgLaa domain and the Suva numbers from
        /// SuvaInfo.
        /// </summary>
        public class SuvaInstance : SuvaInfo, ISuvaInstance
        {
                /// <param name="element">
                /// This should be a subelement of a common:Insurances or a common:Institutions element.
                /// </param>
                public SuvaInstance(XElement element) :
                        base(element)
                {
                }

                /// <param name="element">
                /// This should be a subelement of a common:Insurances or a common:Institutions element.
                /// </param>
                public SuvaInstance(XElement element, BrirelioVersion version) :
                        base(element, version)
                {
                }


                /// <summary>
                /// Null when the InstitutionId attribute is absent; the ReceiverId is then built with a null
                /// id.
                /// </summary>
                public string InstitutionId
                {
                        get
                        {
                                XAttribute attribute = this.Attribute(SdAttribute.InstitutionId);
                                if (attribute != null)
                                {
                                        return (string) attribute;
                                }
                                return null;
                        }
                }
                /// <summary>
                /// Uses the UvgLaa domain from SuvaInfo, so this id shares a domain with the plain
                /// UVG/LAA instances.
                /// </summary>
                public override ReceiverId ReceiverId
                {
                        get
                        {
                                return new ReceiverId(this.DomainId, this.InstitutionId);
                        }
                }

                protected override IEnumerable<SdTag> AllowedSdRootTags
                {
                        get
                        {
                                yield return SdTag.UvgLaaSuva;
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
