/*
 * Validates and normalises bank codes. Canonicalize removes spaces and upper-cases the text, and
 * IsValid accepts input only if it is not blank and its canonical form is one or more ASCII
 * digits.
 */
using System;
using System.Text.RegularExpressions;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal class BankCodeUtils : FinanceUtils
    {
        public override bool IsValid(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                return false;
            }

            var regex = new Regex("^[0-9]+$");
            // Spaces are stripped first, so "12 34" is accepted, while "12-34" is rejected by the
            // digits-only pattern.
            return regex.Match(Canonicalize(number)).Success;
        }

        public override string Canonicalize(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                return number;
            }
            
            return number.Replace(" ", "").ToUpperInvariant();
        }
    }
}
