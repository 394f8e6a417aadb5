namespace Quanotra.Pain.Generator.Tools
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// IBAN in its electronic form (no spaces), whose check digits are verified (ISO 13616, mod 97).
    /// </summary>
    public sealed class Iban : RestrictedString
    {
        public Iban(string value)
            : base(value, 5, 34, Iban.pattern)
        {
            if (Iban.Mod97(value.Substring(4) + value.Substring(0, 4)) != 1)
            {
                throw new ArgumentException(string.Format("'{0}' has wrong check digits.", value));
            }
        }

        private static int Mod97(string text)
        {
            int rest = 0;
            foreach (char c in text)
            {
                // Letters count as two digits: A = 10 ... Z = 35.
                int digits = char.IsDigit(c) ? c - '0' : c - 'A' + 10;
                rest = (rest * (digits < 10 ? 10 : 100) + digits) % 97;
            }
            return rest;
        }

        private static readonly Regex pattern = new Regex("^[A-Z]{2}[0-9]{2}[A-Z0-9]{1,30}$");
    }
}
