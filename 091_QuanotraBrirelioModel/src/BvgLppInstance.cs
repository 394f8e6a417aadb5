/*
 * Reads one BVG/LPP institution entry from XML. The InstitutionId and ReceiverId come from
 * CommonInsuranceInstance; this class adds the LPP-only valid-as-of date and payroll unit and
 * fixes the domain to BvgLpp.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
        public class BvgLppInstance : CommonInsuranceInstance, IBvgLppInstance
        {
                /// <param name="element">
                /// This should be a subelement of a common:Insurances or a common:Institutions element.
                /// </param>
                public BvgLppInstance(XElement element) :
                        base(element)
                {
                }

                /// <param name="element">
                /// This should be a subelement of a common:Insurances or a common:Institutions element.
                /// </param>
                public BvgLppInstance(XElement element, BrirelioVersion version) :
                        base(element, version)
                {
                }


                public DateTime GeneralValidAsOf
                {
                        get
                        {
                                // The explicit XElement-to-DateTime conversion throws when the
                                // GeneralValidAsOf child is missing or its text is not a valid XML
                                // date; it does not fall back to a default value.
                                return (System.DateTime) this.Element(SdTag.GeneralValidAsOf);
                        }
                }

                public string PayrollUnit
                {
                        get
                        {
                                // The string conversion yields null when the PayrollUnit child is
                                // absent.
                                return (string) this.Element(SdTag.PayrollUnit);
                        }
                }
                /// <summary>
                /// This value also feeds the inherited ReceiverId, so an entry with InstitutionId X
                /// gets ReceiverId(BvgLpp, X).
                /// </summary>
                public override DomainId DomainId
                {
                        get
                        {
                                return DomainId.BvgLpp;
                        }
                }

                protected override IEnumerable<SdTag> AllowedSdRootTags
                {
                        get
                        {
                                yield return SdTag.BvgLpp;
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
