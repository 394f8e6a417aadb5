/*
 * Account identified by an IBAN, written out as an IBAN element holding the IBAN's value.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using System.Xml.Linq;
    using Common.Support.Extensions;
    using Tools;

    public sealed class IbanAccount : Account
    {
        public IbanAccount(Iban iban)
        {
            // Rejects a null IBAN at construction, so Iban and GetXElement can rely on it being
            // set.
            iban.ThrowIfNull(nameof(iban));
            this.iban = iban;
        }

        public Iban Iban
        {
            get
            {
                return this.iban;
            }
        }

        public override XElement GetXElement()
        {
            return XmlPain001.GetXElement("IBAN", this.Iban.Value);
        }

        private readonly Iban iban;
    }
}
