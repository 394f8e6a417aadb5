/*
 * Builds or reads the statistics identification: a Statistic root element that, unlike the other
 * identifications, has no Institution child. It is an office identification, so
 * DomainIdentification lists it under Offices and All, and only from V4 on.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
        /// <summary>
        /// This class handles some identification data exchanged between the
        /// software and Brirelio when working with statistics inbound data.
        /// </summary>
        public class StatisticIdentification : ReceiverIdentification, IOfficeIdentification
        {
                /// <summary>
                /// There is no info object here, so the version comes from the credentials
                /// themselves.
                /// </summary>
                public StatisticIdentification(Credentials credentials) :
                        base(credentials.Version, SdcTag.Statistic, credentials)
                {
                }

                /// <summary>
                /// Parses an existing Statistic element.
                /// </summary>
                public StatisticIdentification(XElement element) :
                        base(element)
                {
                }

                public StatisticIdentification(XElement element, BrirelioVersion version) :
                        base(element, version)
                {
                }

                public override DomainId DomainId
                {
                        get
                        {
                                // DomainIdentification's constructor has no case for this value
                                // and throws for it.
                                return DomainId.Statistic;
                        }
                }

                protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
                {
                        get
                        {
                                yield return SdcTag.Statistic;
                        }
                }
        }
}
