/*
 * An immutable value with its line and column in the source text. The constructor strips invalid
 * characters and turns null into an empty string, so only default(SwissQRInvoiceField) has a null
 * Value.
 */
namespace SwissQRInvoice.Model
{
    public readonly struct SwissQRInvoiceField
    {
        public SwissQRInvoiceField(int line, int column, string value)
        {
            Line = line;
            Column = column;
            Value = SwissQRCharacterSet.StripInvalid(value) ?? string.Empty;
        }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Value);
        }

        public SwissQRInvoiceField Unescape()
        {
            // "\/" is resolved before "\\", and the result goes through the constructor again, so
            // characters are stripped once more.
            return new SwissQRInvoiceField(Line, Column, Value?.Replace("\\/", "/").Replace("\\\\", "\\"));
        }

        public int Line { get; }

        public int Column { get; }

        public string Value { get; }
    }
}
