/*
 * Reads an invoice XML document that sits under an Envelope root and fills a PayNetConfig with
 * biller, payer, dates, amounts, ISR data, tax lines and the PDF. ConfigurePayNet drives the work
 * through the GetValue XPath helpers. It then normalises raw strings with the small extensions
 * here: dates and amounts are parsed invariantly, country names are mapped to codes, tax IDs keep
 * only digits behind CHE, and ISR customer numbers are padded to nine digits. Tax lines become a
 * ready-made XML fragment that is later substituted verbatim into the template.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Quanotra.PayNetTool
{
    public static class PayNetConverter
    {
        /// <summary>
        /// Refuses a null or empty PDF before reading any XML. A missing element gives null from
        /// GetValue, and plain text fields simply stay null. The date, amount, tax ID and ISR
        /// conversions throw on null, so those elements are required.
        /// </summary>
        public static PayNetConfig ConfigurePayNet(XDocument xml, byte[] pdf)
        {
            // If there is no PDF file to be attached to the shipment, return an error.

            if (pdf == null || pdf.Length == 0)
            {
                throw new ApplicationException("Paynet: PDF attachment is missing. This is an incomplete e-invoice.\n(Document backpack is missing)");
            }

            return new PayNetConfig
            {
                BillerID            = xml.GetValue("Envelope/Body/DeliveryInfo/BillerID"),
                PayerID             = xml.GetValue("Envelope/Body/DeliveryInfo/eBillAccountID"),
                DeliveryID          = xml.GetValue("Envelope/Body/DeliveryInfo/DeliveryID"),
                DocumentDate        = xml.GetValue("Envelope/Body/Bill/Header/DocumentDate").ToDate(),
                DocumentID          = xml.GetValue("Envelope/Body/Bill/Header/DocumentID"),
                BillerName          = xml.GetValue("Envelope/Body/Bill/Header/SenderParty/PartyType/Address/CompanyName"),
                BillerAddress1      = xml.GetValue("Envelope/Body/Bill/Header/SenderParty/PartyType/Address/Address1"),
                BillerAddress2      = xml.GetValue("Envelope/Body/Bill/Header/SenderParty/PartyType/Address/Address2"),
                BillerZip           = xml.GetValue("Envelope/Body/Bill/Header/SenderParty/PartyType/Address/ZIP"),
                BillerCity          = xml.GetValue("Envelope/Body/Bill/Header/SenderParty/PartyType/Address/City"),
                BillerCountry       = xml.GetValue("Envelope/Body/Bill/Header/SenderParty/PartyType/Address/Country").CleanupCountry(),
                BillerTaxID         = xml.GetValue("Envelope/Body/Bill/Header/SenderParty/PartyType/TaxID").CleanupTaxID(),
                PayerName           = xml.GetValue("Envelope/Body/Bill/Header/ReceiverParty/PartyType/Address/CompanyName"),
                PayerAddress1       = xml.GetValue("Envelope/Body/Bill/Header/ReceiverParty/PartyType/Address/Address1"),
                PayerAddress2       = xml.GetValue("Envelope/Body/Bill/Header/ReceiverParty/PartyType/Address/Address2"),
                PayerZip            = xml.GetValue("Envelope/Body/Bill/Header/ReceiverParty/PartyType/Address/ZIP"),
                PayerCity           = xml.GetValue("Envelope/Body/Bill/Header/ReceiverParty/PartyType/Address/City"),
                PayerCountry        = xml.GetValue("Envelope/Body/Bill/Header/ReceiverParty/PartyType/Address/Country").CleanupCountry(),
                TotalExclusiveTax   = xml.GetValue("Envelope/Body/Bill/Summary/TotalAmountExclusiveTax").ToDecimal(),
                TotalInclusiveTax   = xml.GetValue("Envelope/Body/Bill/Summary/TotalAmountInclusiveTax").ToDecimal(),
                PaymentDueDate      = xml.GetValue("Envelope/Body/Bill/Header/PaymentInformation/PaymentDueDate").ToDate(),
                Currency            = xml.GetValue("Envelope/Body/Bill/Header/Currency"),
                IsrReferenceNumber  = xml.GetValue("Envelope/Body/Bill/Header/PaymentInformation/ESR/ESRReferenceNumber"),
                IsrCustomerNumber   = xml.GetValue("Envelope/Body/Bill/Header/PaymentInformation/ESR/ESRCustomerNumber").ToIsrCustomerNumber(),

                TaxElement          = PayNetConverter.GetTaxElement(xml, xml.GetValue("Envelope/Body/Bill/Header/Currency")),

                Attachment          = pdf,
            };
        }

        /// <summary>
        /// Builds one &lt;TAX&gt; fragment per Summary/Tax/TaxDetail element, in document order,
        /// with the invoice currency on both amounts and the category fixed to "S". With no
        /// TaxDetail elements the result is an empty string.
        /// </summary>
        private static string GetTaxElement(XDocument xml, string currency)
        {
            var tax = xml.XPathSelectElements("Envelope/Body/Bill/Summary/Tax/TaxDetail").ToArray();
            var result = new StringBuilder();
            
            foreach (var x in tax)
            {
                var baseAmount = x.GetValue("BaseAmountExclusiveTax");
                var rate = x.GetValue("Rate");
                var taxAmount = x.GetValue("Amount");

                // Base amount, rate and tax amount are inserted exactly as read, without parsing
                // or reformatting, and a missing child element leaves its slot empty.
                var xml2 = $@"<TAX>
        <TAX-BASIS><Amount Currency=""{currency}"">{baseAmount}</Amount></TAX-BASIS>
        <Rate Category=""S"">{rate}</Rate>
        <Amount Currency=""{currency}"">{taxAmount}</Amount>
      </TAX>
      ";

                result.Append(xml2);
            }

            // Trim removes the newline and indentation left after the last fragment.
            return result.ToString().Trim();
        }

        /// <summary>
        /// Returns the text of the first element matching the path relative to the document, with
        /// all descendant text joined, or null when nothing matches.
        /// </summary>
        public static string GetValue(this XDocument xml, string xpath)
        {
            var element = xml.XPathSelectElement(xpath);

            if (element == null)
            {
                return null;
            }

            return element.Value;
        }

        public static string GetValue(this XElement xml, string xpath)
        {
            var element = xml.XPathSelectElement(xpath);

            if (element == null)
            {
                return null;
            }

            return element.Value;
        }

        /// <summary>
        /// Accepts only a four-digit year, a two-digit month and a two-digit day joined by dashes.
        /// Any other shape raises FormatException.
        /// </summary>
        public static DateTime ToDate(this string value)
        {
            return DateTime.ParseExact(value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses with the invariant culture, so a period is the decimal separator whatever the
        /// machine's regional settings.
        /// </summary>
        public static decimal ToDecimal(this string value)
        {
            return decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Normalises an ISR customer number to nine digits. The dashed form "01-12593-3" is padded
        /// per part: 1 becomes "01", 12593 becomes "012593" and 3 stays "3", giving "010125933". An
        /// undashed value is returned only when it has exactly nine characters. Every other shape
        /// throws, including two parts or a non-numeric part.
        /// </summary>
        public static string ToIsrCustomerNumber(this string value)
        {
            var items = value.Split('-');

            if (items.Length == 1)
            {
                //  Il paraît que ça peut aussi être simplement '010512593'.

                if (value.Length == 9)
                {
                    return value;
                }
            }
            else if (items.Length == 3)
            {
                //  Il paraît que ça peut aussi être simplement '01-12593-3'. Il faut compléter.
                
                var i0 = int.Parse(items[0], System.Globalization.CultureInfo.InvariantCulture);
                var i1 = int.Parse(items[1], System.Globalization.CultureInfo.InvariantCulture);
                var i2 = int.Parse(items[2], System.Globalization.CultureInfo.InvariantCulture);

                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:00}{1:000000}{2:0}", i0, i1, i2);
            }

            throw new ArgumentException(string.Format("Invalid ISR number format: {0}", value));
        }

        public static string CleanupTaxID(this string value)
        {
            // A value may contain suffixes like "a" et "A", e.g. "CHE-102.355.637A"
            // or "CHE-311.420.537.MWST"

            // So we "normalize" such tax IDs by keeping only the digits.

            var clean = new string(value.Where(x => char.IsDigit(x)).ToArray());

            // For "CHE-102.355.637A" the digits are 102355637, giving "CHE102355637". The prefix
            // is added whether or not the input carried it.
            return "CHE" + clean;
        }

        /// <summary>
        /// Maps the listed spellings to CH, FR, DE or IT, comparing in lower case so "Schweiz" and
        /// "SCHWEIZ" both match.
        /// </summary>
        public static string CleanupCountry(this string country)
        {
            // A missing country defaults to Switzerland.
            country = country ?? "CH";
            country = country.ToLowerInvariant();

            switch (country)
            {
                case "suisse":
                case "schweiz":
                case "switzerland":
                case "svizzera":
                    country = "CH";
                    break;

                case "france":
                case "frankreich":
                    country = "FR";
                    break;

                case "allemagne":
                case "deutschland":
                case "germany":
                    country = "DE";
                    break;

                case "italie":
                case "italia":
                case "italien":
                case "italy":
                    country = "IT";
                    break;
            }

            // Unmapped values are only upper-cased: "ch" gives "CH" and "Austria" gives "AUSTRIA".
            return country.ToUpperInvariant();
        }
    }
}
