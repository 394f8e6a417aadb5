/*
 * Parses the alternative-procedure text of an invoice into a typed payload. Parse checks the text
 * against each registered procedure identifier as an ordinal prefix and creates that procedure's
 * payload through its factory. It then stores the whole text, takes the single character after the
 * identifier as the separator, and lets the subclass read its fields. Subclasses read their parts
 * through GetField, which splits the text on that separator and returns the numbered part with its
 * position; each subclass supplies its own ToJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SwissQRInvoice.Model
{
    public abstract class AlternativeInformationPayload
    {
        /// <summary>
        /// Shared by the subclasses' ToJson: indented output, properties with a null value left
        /// out, enums written by name.
        /// </summary>
        protected static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            Converters = new List<JsonConverter>
            {
                new StringEnumConverter(),
            },
        };

        /// <summary>
        /// Parse checks these in order. Only eBill is listed, so Parse never returns a
        /// DefaultAlternativePayload.
        /// </summary>
        public static readonly IEnumerable<AlternativeProcedure> SupportedProcedures = new[]
        {
            new AlternativeProcedure(EBillPayload.Identifier, () => new EBillPayload()),
        };

        public AlternativeInformationPayload(string type)
        {
            Type = type;
        }

        public string Type { get; }

        public SwissQRInvoiceField Separator { get; set; }

        public SwissQRInvoiceField TextField { get; set; }

        public static AlternativeInformationPayload Parse(
            SwissQRInvoiceField textField,
            SwissQRInvoicePayload invoicePayload)
        {
            // Blank text returns null, as does text that starts with no listed identifier.
            if (string.IsNullOrWhiteSpace(textField.Value))
                return null;

            foreach (var procedure in SupportedProcedures)
            {
                if (textField.Value.StartsWith(procedure.Identifier, StringComparison.Ordinal))
                {
                    var alternative = procedure.Create();
                    alternative.TextField = textField;
                    // Text that is exactly the identifier returns without calling ParseFields, so
                    // Separator and every subclass field keep their default values.
                    if (textField.Value.Length == procedure.Identifier.Length)
                        return alternative;

                    // The separator is the one character right after the identifier, with column
                    // identifier length plus one, e.g. 6 for "eBill".
                    alternative.Separator = textField.Value.Substring(procedure.Identifier.Length, 1)
                        .ToField(textField.Line, procedure.Identifier.Length + 1);

                    alternative.ParseFields(invoicePayload);
                    return alternative;
                }
            }

            return null;
        }

        /// <summary>
        /// The number is 1-based past the identifier: part 0 of the split is the identifier itself,
        /// so GetField(1) is the first part after it.
        /// </summary>
        protected SwissQRInvoiceField GetField(int number)
        {
            if (number <= 0)
                throw new ArgumentException("Number must be a 1-based index");

            var fields = TextField.Value.Split(new[] { Separator.Value }, StringSplitOptions.None);
            // A number at or past the count of parts gives an empty field placed one past the end
            // of the text instead of throwing.
            if (number >= fields.Length)
                return new SwissQRInvoiceField(TextField.Line, TextField.Value.Length + TextField.Column + 1, null);

            // Column is the length of the preceding parts joined with the separator, plus the
            // trailing separator and one, so
            // "eBill/B/x" gives field 2 at column 9 when the text starts at column 0.
            return fields[number]
                .ToField(
                    TextField.Line,
                    fields.Take(number).Join(Separator.Value).Length + Separator.Value.Length + TextField.Column + 1);
        }

        protected abstract void ParseFields(SwissQRInvoicePayload invoicePayload);

        public abstract string ToJson();
    }
}
