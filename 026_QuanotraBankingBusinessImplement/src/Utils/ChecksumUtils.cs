/*
 * Computes a modulo 10 check digit for a string of digits by moving a running remainder through a
 * fixed ten-entry table, one digit at a time.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Quanotra.Banking.Business.Utils;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal class ChecksumUtils : IChecksumUtils
    {
        public int ChecksumModulo10(string number)
        {
            var regex = new Regex("^[0-9]+$");
            // The pattern rejects the empty string, signs and spaces, so each of these throws
            // instead of returning a digit.
            if (!regex.Match(number).Success)
            {
                throw new ArgumentException("Argument should be a number without whitespaces");
            }

            var remainder = 0;
            var numbersOfRemainder = new[] { 0, 9, 4, 6, 8, 2, 7, 1, 3, 5 };
            foreach (var character in number)
            {
                var digit = int.Parse(character.ToString(), CultureInfo.InvariantCulture);
                // Trace for "1": remainder = table[(0 + 1) % 10] = 9.
                remainder = numbersOfRemainder[(remainder + digit) % 10];
            }

            // Continuing the trace, (10 - 9) % 10 = 1. A final remainder of 0 gives 0 rather than
            // 10.
            var checksum = (10 - remainder) % 10;

            return checksum;
        }
    }
}
