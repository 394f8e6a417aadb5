/*
 * Parses structured billing text that starts with "//S1" into fields keyed by two-digit codes,
 * each written as /code/value. Parse takes the prefix, then calls GetField once per known code;
 * each call searches the whole text on its own and records the value's column relative to the
 * original text. Escaped slashes and backslashes are masked during the search and restored in the
 * values. Unescape makes a copy with them resolved, and ToJson writes the fields with the currency
 * defaulting to CHF.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SwissQRInvoice.Model
{
    public class StructuredBankingInformationPayload
    {
        private static JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            Converters = new List<JsonConverter>
            {
                new StringEnumConverter(),
            },
        };

        public SwissQRInvoiceField Prefix { get; set; }

        public SwissQRInvoiceField DocumentReference { get; set; }

        public SwissQRInvoiceField DocumentDate { get; set; }

        public SwissQRInvoiceField CustomerReference { get; set; }

        public SwissQRInvoiceField VatNumber { get; set; }

        public SwissQRInvoiceField VatDates { get; set; }

        public SwissQRInvoiceField VatDetails { get; set; }

        public SwissQRInvoiceField VatImportTaxes { get; set; }

        public SwissQRInvoiceField Conditions { get; set; }

        public static StructuredBankingInformationPayload Parse(SwissQRInvoiceField textField)
        {
            const string prefixPattern = "//S1";
            // The two leading slashes are dropped before parsing, and this length is added back so
            // columns refer to the original text.
            const int slashesLength = 2;

            var text = textField.Value;
            if (string.IsNullOrWhiteSpace(text))
                return null;

            var index = text.IndexOf(prefixPattern);
            // Only text that begins with "//S1" is parsed; the marker appearing later still gives
            // null.
            if (index != 0)
                return null;

            var columnOffset = slashesLength + textField.Column;

            var result = new StructuredBankingInformationPayload();
            var withoutPrefix = text.Substring(slashesLength);

            // The prefix ends at the first unescaped '/'. Masking "\/" with the equally long "^$"
            // keeps indexes valid in the unmasked string, e.g. "S1/10/123" gives "S1".
            var prefixEnd = withoutPrefix.Replace("\\/", "^$").IndexOf('/');
            // When no slash follows, or one sits at index 0, the prefix is its first two
            // characters.
            var prefix = withoutPrefix.Substring(0, prefixEnd > 0 ? prefixEnd : slashesLength);
            result.Prefix = prefix.ToField(textField.Line, columnOffset);

            // A code missing from the text gives an empty field at the start column.
            result.DocumentReference = GetField(withoutPrefix, "10", textField.Line, columnOffset);
            result.DocumentDate = GetField(withoutPrefix, "11", textField.Line, columnOffset);
            result.CustomerReference = GetField(withoutPrefix, "20", textField.Line, columnOffset);
            result.VatNumber = GetField(withoutPrefix, "30", textField.Line, columnOffset);
            result.VatDates = GetField(withoutPrefix, "31", textField.Line, columnOffset);
            result.VatDetails = GetField(withoutPrefix, "32", textField.Line, columnOffset);
            result.VatImportTaxes = GetField(withoutPrefix, "33", textField.Line, columnOffset);
            result.Conditions = GetField(withoutPrefix, "40", textField.Line, columnOffset);

            return result;
        }

        /// <summary>
        /// The markers are the same length as the escapes they replace, so start and end indexes
        /// and the column still match the original text. e.g. in "S1/10/12\/3/11/210315", code "10"
        /// gives "12\/3" at columnOffset + 6.
        /// </summary>
        private static SwissQRInvoiceField GetField(string text, string twoDigitCode, int line, int columnOffset)
        {
            // Escape \/ and \\ into things that don't exist in the code, so we can split by /
            text = text.Replace("\\/", "^$")
                .Replace("\\\\", "^€");

            // Split by /10/, then take the following value
            var start = text.IndexOf("/" + twoDigitCode + "/");
            // Only the first "/code/" occurrence is used.
            if (start != -1)
            {
                // Look for the /; if it doesn't exist, it's the length of the entire text
                var end = text.IndexOf("/", start + 4);
                if (end == -1)
                    end = text.Length;

                // start + 4 skips the leading slash, the two code digits and the closing slash.
                return text.Substring(start + 4, end - (start + 4))
                    .Replace("^$", "\\/") // Replace back
                    .Replace("^€", "\\\\")
                    .ToField(line, columnOffset + start + 4);
            }

            // Nothing found, means empty
            return new SwissQRInvoiceField(line, columnOffset, null);
        }

        /// <summary>
        /// Unescapes all the fields in this instance, turning \\ into \ and \/ into /, without escaping /+.
        /// </summary>
        public StructuredBankingInformationPayload Unescape()
        {
            // A new instance keeps every position, and each value is unescaped by
            // SwissQRInvoiceField.Unescape.
            return new StructuredBankingInformationPayload
            {
                Prefix = this.Prefix.Unescape(),
                DocumentReference = this.DocumentReference.Unescape(),
                DocumentDate = this.DocumentDate.Unescape(),
                CustomerReference = this.CustomerReference.Unescape(),
                VatNumber = this.VatNumber.Unescape(),
                VatDates = this.VatDates.Unescape(),
                VatDetails = this.VatDetails.Unescape(),
                VatImportTaxes = this.VatImportTaxes.Unescape(),
                Conditions = this.Conditions.Unescape(),
            };
        }

        /// <summary>
        /// Default arguments have a null Value, so RawValue is left out and Currency becomes "CHF".
        /// Codes missing from the text were stored as empty strings and are written as "".
        /// </summary>
        public string ToJson(SwissQRInvoiceField rawField = default, SwissQRInvoiceField currency = default)
        {
            return JsonConvert.SerializeObject(new
            {
                RawValue = rawField.Value,
                Currency = string.IsNullOrWhiteSpace(currency.Value) ? "CHF" : currency.Value,
                Prefix = this.Prefix.Value,
                DocumentReference = this.DocumentReference.Value,
                DocumentDate = this.DocumentDate.Value,
                CustomerReference = this.CustomerReference.Value,
                VatNumber = this.VatNumber.Value,
                VatDates = this.VatDates.Value,
                VatDetails = this.VatDetails.Value,
                VatImportTaxes = this.VatImportTaxes.Value,
                Conditions = this.Conditions.Value,
            }, JsonSettings);
        }
    }
}
