using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
        /// <summary>
        /// One FAK/CAF institution entry, identified by its InstitutionId attribute.
        /// </summary>
        public class FakCafInstance : FakCafInfo, IFakCafInstance
        {
                /// <param name="element">
                /// This should be a subelement of a common:Insurances or a common:Institutions element.
                /// </param>
                public FakCafInstance(XElement element) :
                        base(element)
                {
                }

                /// <param name="element">
                /// This should be a subelement of a common:Insurances or a common:Institutions element.
                /// </param>
                public FakCafInstance(XElement element, BrirelioVersion version) :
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
                                yield return SdTag.FakCaf;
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
