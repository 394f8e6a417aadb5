/*
 * Builds or reads the tax identification: a Tax root with an optional Institution child built from
 * a TaxInfo. It is an office identification, so DomainIdentification shows it under Offices and
 * All from V4 on, and that class's constructor switch has no Tax case.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
        /// <summary>
        /// This class handles some identification data exchanged between the
        /// software and Brirelio when working with tax inbound data.
        /// </summary>
        public class TaxIdentification : ReceiverIdentification, IOfficeIdentification
        {
                public TaxIdentification(Credentials credentials, TaxInfo info) :
                        base(info.Version, SdcTag.Tax, credentials)
                {
                        // The consumer is created under the Institution tag and stored through the
                        // private setter, which only this constructor calls.
                        this.Institution = new TaxConsumer(SdTag.Institution, info);
                }

                public TaxIdentification(XElement element) :
                        base(element)
                {
                }

                public TaxIdentification(XElement element, BrirelioVersion version) :
                        base(element, version)
                {
                }
                
                public TaxConsumer Institution
                {
                        get
                        {
                                XElement element = this.Element(SdTag.Institution);
                                if (element != null)
                                {
                                        // Each read wraps the current child anew in this object's
                                        // version; a missing child gives null.
                                        return new TaxConsumer(element, this.Version);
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
                                // This domain value is what the inherited receiver handling
                                // reports for this object.
                                return DomainId.Tax;
                        }
                }

                protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
                {
                        get
                        {
                                yield return SdcTag.Tax;
                        }
                }
        }
}
