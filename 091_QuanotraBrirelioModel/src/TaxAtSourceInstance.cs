using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
        /// <summary>
        /// One tax-at-source institution entry, identified by its InstitutionId attribute.
        /// </summary>
        public class TaxAtSourceInstance : TaxAtSourceInfo, ITaxAtSourceInstance
        {
                /// <param name="element">
                /// This should be a subelement of a common:Insurances or a common:Institutions element.
                /// </param>
                public TaxAtSourceInstance(XElement element) :
                        base(element)
                {
                }

                /// <param name="element">
                /// This should be a subelement of a common:Insurances or a common:Institutions element.
                /// </param>
                public TaxAtSourceInstance(XElement element, BrirelioVersion version) :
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

                /// <summary>
                /// The element must have either this Sd root tag or the Sdc institution tag below.
                /// </summary>
                protected override IEnumerable<SdTag> AllowedSdRootTags
                {
                        get
                        {
                                yield return SdTag.TaxAtSource;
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
