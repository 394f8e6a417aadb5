/*
 * Pairs an amount value with a currency and renders them as a pain.001 Amt element. Both parts are
 * required and fixed after construction, and the currency-specific subclasses build on this class.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Quanotra.Common.Support.Extensions;
    using Quanotra.Pain.Generator.Tools;
    using System.Xml.Linq;

    public class Amount
    {
        public Amount(AmountValue value, CurrencyCode currency)
        {
            // Both checks run before any field is set, so a constructed Amount never holds a null
            // value or currency.
            ExceptionThrower.ThrowIfNull(value, "value");
            ExceptionThrower.ThrowIfNull(currency, "currency");

            this.value = value;
            this.currency = currency;
        }


        public AmountValue Value
        {
            get
            {
                return this.value;
            }
        }

        public CurrencyCode Currency
        {
            get
            {
                return this.currency;
            }
        }


        /// <summary>
        /// Produces Amt wrapping InstdAmt, with the currency code in the Ccy attribute and the
        /// value as element text formatted through TextFormater.
        /// </summary>
        public XElement BuildXmlForAmount()
        {
            return XmlPain001.GetXElement
            (
                "Amt",
                XmlPain001.GetXElement
                (
                    "InstdAmt",
                    new XAttribute("Ccy", this.Currency.Value),
                    TextFormater.GetText(this.Value.Value)
                )
            );
        }

        private readonly AmountValue value;
        private readonly CurrencyCode currency;
    }
}
