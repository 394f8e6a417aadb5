/*
 * Builds or reads the tax-at-source identification: a TaxAtSource root with an optional
 * Institution child. The credentials constructor creates the root in the info's version and writes
 * the child from a TaxAtSourceInfo, while the element constructors wrap existing XML. It is an
 * institution but not an insurance, so DomainIdentification lists it under Institutions and All,
 * only from V4 on.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
        /// <summary>
        /// This class handles some identification data exchanged between the
        /// software and Brirelio when working with TaxAtSource inbound data.
        /// </summary>
        public class TaxAtSourceIdentification : ReceiverIdentification, IInstitutionIdentification
        {
                public TaxAtSourceIdentification(Credentials credentials, TaxAtSourceInfo info) :
                        base(info.Version, SdcTag.TaxAtSource, credentials)
                {
                        // Written through the private setter, so this constructor is the only
                        // place in the class that adds the child.
                        this.Institution = new TaxAtSourceConsumer(SdTag.Institution, info);
                }

                public TaxAtSourceIdentification(XElement element) :
                        base(element)
                {
                }

                public TaxAtSourceIdentification(XElement element, BrirelioVersion version) :
                        base(element, version)
                {
                }
                
                public TaxAtSourceConsumer Institution
                {
                        get
                        {
                                XElement element = this.Element(SdTag.Institution);
                                if (element != null)
                                {
                                        // Each read builds a new consumer in this identification's
                                        // version; the result is null when there is no Institution
                                        // child.
                                        return new TaxAtSourceConsumer(element, this.Version);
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
                                // DomainIdentification's constructor uses this value to fill its
                                // TaxAtSource slot.
                                return DomainId.TaxAtSource;
                        }
                }

                protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
                {
                        get
                        {
                                yield return SdcTag.TaxAtSource;
                        }
                }
        }
}
