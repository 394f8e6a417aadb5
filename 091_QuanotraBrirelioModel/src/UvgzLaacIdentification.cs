/*
 * Builds or reads the UVGZ/LAAC identification: a UvgzLaac root with an optional Institution
 * child. The credentials constructor takes its version from the CommonInsuranceInfo and writes the
 * child from that info. The element constructors only wrap existing XML, and the child is read
 * from it whenever Institution is asked for.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
        /// <summary>
        /// This class handles some identification data exchanged between the
        /// software and Brirelio when working with UVGZ/LAAC inbound data.
        /// </summary>
        public class UvgzLaacIdentification : ReceiverIdentification, IInsuranceIdentification
        {
                public UvgzLaacIdentification(Credentials credentials, CommonInsuranceInfo info) :
                        base(info.Version, SdcTag.UvgzLaac, credentials)
                {
                        // Only this constructor calls the private setter, so a parsed
                        // identification never gains or loses the child through this class.
                        this.Institution = new UvgzLaacConsumer(SdTag.Institution, info);
                }

                public UvgzLaacIdentification(XElement element) :
                        base(element)
                {
                }

                public UvgzLaacIdentification(XElement element, BrirelioVersion version) :
                        base(element, version)
                {
                }
                
                public UvgzLaacConsumer Institution
                {
                        get
                        {
                                XElement element = this.Element(SdTag.Institution);
                                if (element != null)
                                {
                                        // Each read builds a new UvgzLaacConsumer in this object's
                                        // version; the result is null when the Institution child
                                        // is missing.
                                        return new UvgzLaacConsumer(element, this.Version);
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
                                // UvgzLaac slot by this value.
                                return DomainId.UvgzLaac;
                        }
                }

                protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
                {
                        get
                        {
                                yield return SdcTag.UvgzLaac;
                        }
                }
        }
}
