/*
 * Normalises postal account numbers to nine characters and checks them with the modulo 10 routine
 * from IChecksumUtils. Canonicalize accepts a dashed form and pads its parts, adds a leading zero
 * to eight-character input, passes nine-character input through and returns null otherwise.
 * IsValid computes the checksum over TailFromEnd of the canonical form and compares it with the
 * integer parsed from its Last part.
 */
using System;
using System.Globalization;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Utils;
using System.Text.RegularExpressions;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal class PostalAccountUtils : FinanceUtils
    {
        public override bool IsValid(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                return false;
            }

            try
            {
                var canonicalizedPostalAccount = Canonicalize(number);
                var checksum = InterfaceProvider.Provide<IChecksumUtils>()
                    .ChecksumModulo10(
                        canonicalizedPostalAccount.TailFromEnd());

                return !string.IsNullOrEmpty(canonicalizedPostalAccount) &&
                    checksum != null &&
                    int.Parse(canonicalizedPostalAccount.Last(), CultureInfo.InvariantCulture) == checksum;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override string Canonicalize(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                return number;
            }

            var complexPattern = new Regex("^([0-9]{1,2})-([0-9]{1,6})-([0-9])$");
            var complexPatternMatcher = complexPattern.Match(number);
            if (complexPatternMatcher.Success)
            {
                // Example: "1-2345-6" becomes "01" + "002345" + "6" = "010023456".
                return complexPatternMatcher.Groups[1].Value.PadLeft(2, '0')
                    + complexPatternMatcher.Groups[2].Value.PadLeft(6, '0')
                    + complexPatternMatcher.Groups[3].Value;
            }

            // Length alone is checked here; non-digit characters are left for the checksum step in
            // IsValid, where they cause rejection.
            if (!number.Contains("-") && number.Length == 8)
            {
                // For historical reasons, the first zero was omitted in a few spots. We complete
                // the account when this happens.
                return "0" + number;
            }
            else if (!number.Contains("-") && number.Length == 9)
            {
                return number;
            }

            // Any other shape, including dashed text that does not fit the pattern, yields null.
            return null;
        }
    }
}
