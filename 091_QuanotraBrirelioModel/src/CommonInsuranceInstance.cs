using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
        /// <summary>
        /// Base for insurance instances sharing the common info layout, each identified by the InstitutionId
        /// attribute of its element.
        /// </summary>
        public abstract class CommonInsuranceInstance : CommonInsuranceInfo, ICommonInsuranceInstance
        {
                /// <param name="element">
                /// This should be a subelement of a common:Insurances or a common:Institutions element.
                /// </param>
                public CommonInsuranceInstance(XElement element) :
                        base(element)
                {
                }

                /// <param name="element">
                /// This should be a subelement of a common:Insurances or a common:Institutions element.
                /// </param>
                public CommonInsuranceInstance(XElement element, BrirelioVersion version) :
                        base(element, version)
                {
                }


                /// <summary>
                /// Null when the InstitutionId attribute is absent.
                /// </summary>
                public string InstitutionId
                {
                        get
                        {
                                XAttribute attribute = this.Attribute(SdAttribute.InstitutionId);
                                if (attribute != null)
                                {
                                        return (string) attribute;
                                }
                                return null;
                        }
                }
                /// <summary>
                /// Combines the subclass's DomainId with the attribute id, so two domains may reuse
                /// the same id.
                /// </summary>
                public override ReceiverId ReceiverId
                {
                        get
                        {
                                return new ReceiverId(this.DomainId, this.InstitutionId);
                        }
                }
        }
}
