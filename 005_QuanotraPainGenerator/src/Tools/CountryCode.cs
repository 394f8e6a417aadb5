namespace Quanotra.Pain.Generator.Tools
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// Two-letter ISO country code, or "__" when the country is unknown.
    /// </summary>
    public sealed class CountryCode : RestrictedString
    {
        public CountryCode(string value)
            : base(value, 2, 2, CountryCode.pattern)
        {
        }

        private static readonly Regex pattern = new Regex("^([A-Z]{2}|__)$");
    }
}
