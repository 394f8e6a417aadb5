/*
 * Structured remittance information carrying a creditor reference, supplied to the payment through
 * the BuildXElementChild override.
 */
using System.Xml.Linq;

using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Generator.CreditTransfer
{

    /// <summary>
    /// Structured creditor reference (ISO 11649, "RF..."), written under Strd/CdtrRefInf with type
    /// SCOR.
    /// </summary>
    public sealed class CreditorReference : PaymentInformation
    {

        private readonly SwiftString1To35 value;

        public CreditorReference(SwiftString1To35 value)
        {
            // A null value throws ArgumentNullException; the 1 to 35 length and the SWIFT
            // characters are enforced by SwiftString1To35.
            ExceptionThrower.ThrowIfNull(value, "value");

            this.value = value;
        }

        public SwiftString1To35 Value
        {
            get { return this.value; }
        }

        protected override XElement BuildXElementChild(string additionalInformation)
        {
            // Builds Strd/CdtrRefInf with the fixed type code SCOR under Tp/CdOrPrtry/Cd, followed
            // by Ref holding the reference text.
            return XmlPain001.GetXElement("Strd", XmlPain001.GetXElement("CdtrRefInf",
                XmlPain001.GetXElement("Tp", XmlPain001.GetXElement("CdOrPrtry", XmlPain001.GetXElement("Cd", "SCOR"))),
                XmlPain001.GetXElement("Ref", this.value.Value)));
        }

    }

}
