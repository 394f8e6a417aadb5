using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
        /// <summary>
        /// This class handles some identification data exchanged between the
        /// software and Brirelio when working with KTG/AMC inbound data.
        /// </summary>
        public class KtgAmcIdentification : ReceiverIdentification, IInsuranceIdentification
        {
                /// <summary>
                /// Builds a new KTG/AMC identification under a KtgAmc root and writes the institution
                /// child from the shared insurance info.
                /// </summary>
                public KtgAmcIdentification(Credentials credentials, CommonInsuranceInfo info) :
                        base(info.Version, SdcTag.KtgAmc, credentials)
                {
                        this.Institution = new KtgAmcConsumer(SdTag.Institution, info);
                }

                /// <summary>
                /// Parses an existing KtgAmc element.
                /// </summary>
                public KtgAmcIdentification(XElement element) :
                        base(element)
                {
                }

                public KtgAmcIdentification(XElement element, BrirelioVersion version) :
                        base(element, version)
                {
                }
                
                /// <summary>
                /// Null when the institution child is absent; each read creates a fresh wrapper
                /// over the XML.
                /// </summary>
                public KtgAmcConsumer Institution
                {
                        get
                        {
                                XElement element = this.Element(SdTag.Institution);
                                if (element != null)
                                {
                                        return new KtgAmcConsumer(element, this.Version);
                                }
                                return null;
                        }
                        private set
                        {
                                this.SetElement(SdTag.Institution, value);
                        }
                }


                public override DomainId DomainId
                {
                        get
                        {
                                return DomainId.KtgAmc;
                        }
                }

                protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
                {
                        get
                        {
                                yield return SdcTag.KtgAmc;
                        }
                }
        }
}
