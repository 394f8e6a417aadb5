/*
 * Free-text remittance information: holds one checked text and writes it as a single Ustrd element
 * through the BuildXElementChild override.
 */
using System.Xml.Linq;

using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Generator.CreditTransfer
{

    /// <summary>
    /// Unstructured remittance: free text written as Ustrd.
    /// </summary>
    public sealed class Communication : PaymentInformation
    {

        private readonly ExtendedSwiftString1To140 text;

        public Communication(ExtendedSwiftString1To140 text)
        {
            // A null text throws ArgumentNullException; the 1 to 140 length and the character set
            // were already checked when the ExtendedSwiftString1To140 was made.
            ExceptionThrower.ThrowIfNull(text, "text");

            this.text = text;
        }

        public ExtendedSwiftString1To140 Text
        {
            get { return this.text; }
        }

        protected override XElement BuildXElementChild(string additionalInformation)
        {
            return XmlPain001.GetXElement("Ustrd", this.text.Value);
        }

    }

}
