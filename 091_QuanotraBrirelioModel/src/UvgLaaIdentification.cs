/*
 * Builds or reads the UVG/LAA identification: a UvgLaa root with an optional Institution child.
 * The credentials constructor takes its version from the CommonInsuranceInfo and writes the child
 * from that info. The element constructors wrap existing XML and leave the child as they find it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
        /// <summary>
        /// This class handles some identification data exchanged between the
        /// software and Brirelio when working with UVG/LAA inbound data.
        /// </summary>
        public class UvgLaaIdentification : ReceiverIdentification, IInsuranceIdentification
        {
                public UvgLaaIdentification(Credentials credentials, CommonInsuranceInfo info) :
                        base(info.Version, SdcTag.UvgLaa, credentials)
                {
                        // Only this constructor calls the private setter, so a parsed
                        // identification never gains or loses the child through this class.
                        this.Institution = new UvgLaaConsumer(SdTag.Institution, info);
                }

                public UvgLaaIdentification(XElement element) :
                        base(element)
                {
                }

                public UvgLaaIdentification(XElement element, BrirelioVersion version) :
                        base(element, version)
                {
                }
                
                public UvgLaaConsumer Institution
                {
                        get
                        {
                                XElement element = this.Element(SdTag.Institution);
                                if (element != null)
                                {
                                        // Each read builds a new UvgLaaConsumer; the result is
                                        // null when the Institution child is missing.
                                        return new UvgLaaConsumer(element, this.Version);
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
                                // DomainIdentification's constructor places this object in its
                                // UvgLaa slot by this value; SuvaInfo reports the same value.
                                return DomainId.UvgLaa;
                        }
                }

                protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
                {
                        get
                        {
                                yield return SdcTag.UvgLaa;
                        }
                }
        }
}
