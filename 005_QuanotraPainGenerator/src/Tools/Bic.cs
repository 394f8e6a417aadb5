namespace Quanotra.Pain.Generator.Tools
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// Bank identifier code of 8 or 11 characters.
    /// </summary>
    public sealed class Bic : RestrictedString
    {
        public Bic(string value)
            : base(value, 8, 11, Bic.pattern)
        {
        }

        private static readonly Regex pattern = new Regex("^[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3})?$");
    }
}
