/*
 * Builds or reads the FAK/CAF identification: a FakCaf root element with an optional Institution
 * child that holds the consumer data. The credentials constructor creates the root and writes that
 * child from a FakCafInfo. The element constructors wrap existing XML, and every read of
 * Institution builds a new consumer from it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
        /// <summary>
        /// This class handles some identification data exchanged between the
        /// software and Brirelio when working with FAK/CAF inbound data.
        /// </summary>
        public class FakCafIdentification : ReceiverIdentification, IInsuranceIdentification
        {
                public FakCafIdentification(Credentials credentials, FakCafInfo info) :
                        base(info.Version, SdcTag.FakCaf, credentials)
                {
                        // Goes through the private setter, the only writer of the Institution
                        // child; the consumer is built under the Institution tag from the info.
                        this.Institution = new FakCafConsumer(SdTag.Institution, info);
                }

                public FakCafIdentification(XElement element) :
                        base(element)
                {
                }

                public FakCafIdentification(XElement element, BrirelioVersion version) :
                        base(element, version)
                {
                }
                
                public FakCafConsumer Institution
                {
                        get
                        {
                                // A new FakCafConsumer is made in this identification's version on
                                // every read; the result is null when the child is missing.
                                XElement element = this.Element(SdTag.Institution);
                                if (element != null)
                                {
                                        return new FakCafConsumer(element, this.Version);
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
                                // DomainIdentification's constructor routes on this value into its
                                // FakCaf slot.
                                return DomainId.FakCaf;
                        }
                }

                protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
                {
                        get
                        {
                                yield return SdcTag.FakCaf;
                        }
                }
        }
}
