namespace Quanotra.Pain.Generator.Tools
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// Three-letter ISO currency code.
    /// </summary>
    public sealed class CurrencyCode : RestrictedString
    {
        public CurrencyCode(string value)
            : base(value, 3, 3, CurrencyCode.pattern)
        {
        }

        // Declared before the instances below, which need it when they are made.
        private static readonly Regex pattern = new Regex("^[A-Z]{3}$");

        public static readonly CurrencyCode Euro = new CurrencyCode("EUR");
        public static readonly CurrencyCode SwissFranc = new CurrencyCode("CHF");
    }
}
