using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{

        /// <summary>
        /// One KTG/AMC institution entry; its id and ReceiverId come from CommonInsuranceInstance.
        /// </summary>
        public class KtgAmcInstance : CommonInsuranceInstance, IKtgAmcInstance
        {
                /// <param name="element">
                /// This should be a subelement of a common:Insurances or a common:Institutions element.
                /// </param>
                public KtgAmcInstance(XElement element) :
                        base(element)
                {
                }

                /// <param name="element">
                /// This should be a subelement of a common:Insurances or a common:Institutions element.
                /// </param>
                public KtgAmcInstance(XElement element, BrirelioVersion version) :
                        base(element, version)
                {
                }


                public override DomainId DomainId
                {
                        get
                        {
                                return DomainId.KtgAmc;
                        }
                }

                /// <summary>
                /// The element must have either this Sd root tag or the Sdc institution tag.
                /// </summary>
                protected override IEnumerable<SdTag> AllowedSdRootTags
                {
                        get
                        {
                                yield return SdTag.KtgAmc;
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
