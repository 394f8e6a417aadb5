/*
 * Account identified by a free-form number of 1 to 34 characters, written as an Othr element
 * containing an Id.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using System.Xml.Linq;
    using Common.Support.Extensions;
    using Tools;

    public class NumberAccount : Account
    {
        public NumberAccount(ExtendedSwiftString1To34 number)
        {
            // A null number is rejected here, and the error names the parameter accountNumber.
            number.ThrowIfNull("accountNumber");
            this.number = number;
        }

        public ExtendedSwiftString1To34 Number
        {
            get
            {
                return this.number;
            }
        }

        public override XElement GetXElement()
        {
            // Gives Othr containing Id; after BuildXmlForAccount wraps it, the result is
            // Id/Othr/Id.
            return XmlPain001.GetXElement("Othr", XmlPain001.GetXElement("Id", this.Number.Value));
        }

        private readonly ExtendedSwiftString1To34 number;
    }
}
