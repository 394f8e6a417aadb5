/*
 * Base for remittance data: BuildXmlForCommunication wraps the subclass's element in RmtInf, and
 * Payment passes the creditor name as optional text.
 */
using Quanotra.Pain.Generator.Tools;
using System.Xml.Linq;

namespace Quanotra.Pain.Generator.CreditTransfer
{

    public abstract class PaymentInformation
    {

        protected PaymentInformation()
        {
        }

        public XElement BuildXmlForCommunication(string additionalInformation = null)
        {
            return XmlPain001.GetXElement("RmtInf", this.BuildXElementChild(additionalInformation));
        }

        protected abstract XElement BuildXElementChild(string additionalInformation);

    }

}
