/*
 * Payment information holding a single reference, whose child element is Strd/CdtrRefInf/Ref with
 * the reference text, so the remittance block reads RmtInf/Strd/CdtrRefInf/Ref. The additional
 * information passed in is not used. The implicit conversion lets a SwiftString1To35 be given
 * wherever this type is expected.
 */
using System.Xml.Linq;

using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Generator.CreditTransfer
{

    public sealed class IsrReferenceNumber : CreditTransfer.PaymentInformation
    {

        private readonly SwiftString1To35 value;

        public IsrReferenceNumber(SwiftString1To35 value)
        {
            ExceptionThrower.ThrowIfNull(value, "value");

            this.value = value;
        }

        public SwiftString1To35 Value
        {
            get { return this.value; }
        }

        protected override XElement BuildXElementChild(string additionalInformation)
        {
            return XmlPain001.GetXElement("Strd", XmlPain001.GetXElement("CdtrRefInf", XmlPain001.GetXElement("Ref", this.value.Value)));
        }

        public static implicit operator IsrReferenceNumber(SwiftString1To35 value)
        {
            return new IsrReferenceNumber(value);
        }

    }

}
