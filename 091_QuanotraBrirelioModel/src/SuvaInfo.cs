/*
 * Abstract base for SUVA entries. It reads two optional text fields from child elements and
 * reports a fixed instance name and the UVG/LAA domain.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
        public abstract class SuvaInfo : ReceiverInfo, ISuvaInfo
        {

                /// <summary>
                /// Only the info's version and the new tag reach the base; none of the info's
                /// fields are copied here.
                /// </summary>
                public SuvaInfo(SdTag tag, SuvaInfo info) :
                        base(info.Version, tag)
                {

                }

                public SuvaInfo(XElement element) :
                        base(element)
                {
                }

                public SuvaInfo(XElement element, BrirelioVersion version) :
                        base(element, version)
                {
                }



                public string SuvaCustomerNumber
                {
                        get
                        {
                                // The string cast yields null when the child element is absent;
                                // SuvaSubNumber behaves the same way.
                                return (string) this.Element(SdTag.SuvaCustomerNumber);
                        }
                }
                public string SuvaSubNumber
                {
                        get
                        {
                                return (string) this.Element(SdTag.SuvaSubNumber);
                        }
                }

                public override string InstanceName
                {
                        get
                        {
                                return "suva";
                        }
                }
                public override DomainId DomainId
                {
                        get
                        {
                                // SUVA entries share the UvgLaa domain id rather than having one
                                // of their own, so their receiver ids fall in that domain.
                                return DomainId.UvgLaa;
                        }
                }
        }
}
