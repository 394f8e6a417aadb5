/*
 * Validates creditor references. The canonical form (no spaces, upper-cased) must be RF followed
 * by at least three letters or digits. Its first four characters are then moved to the end and
 * each letter is turned into a number. The resulting big integer must leave a remainder of 1 when
 * divided by 97.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Quanotra.Banking.Base.Extensions;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal class CreditorReferenceUtils : FinanceUtils
    {
        public override bool IsValid(string number)
        {
            if (number == null)
            {
                return false;
            }

            try
            {
                var canonicalized = Canonicalize(number);
                
                // At least three characters must follow RF, so the shortest accepted text has five
                // characters.
                var regex = new Regex("^RF[0-9A-Z]{3,}$");
                if (!regex.Match(canonicalized).Success)
                {
                    return false;
                }

                // Example: "RF18539007547034" becomes "539007547034RF18".
                var shiftedNumber = canonicalized.Substring(4) + canonicalized.Substring(0, 4);
                return GenerateVerificationNumber(shiftedNumber) % 97 == 1;
            }
            catch (Exception)
            {
                // Any exception raised while checking, for instance during parsing, counts as
                // invalid.
                return false;
            }
        }

        public override string Canonicalize(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                return number;
            }
            
            return number.Replace(" ", "").ToUpperInvariant();
        }

        private System.Numerics.BigInteger GenerateVerificationNumber(string number)
        {
            return System.Numerics.BigInteger.Parse(GenerateVerificationCharacters(number), CultureInfo.InvariantCulture);
        }

        private string GenerateVerificationCharacters(string number)
        {
            // Builds the digit string one character at a time through recursion, joining the
            // converted head to the converted rest.
            return number.Length == 0
                ? ""
                : ProcessCurrentChar(number.Head()) + GenerateVerificationCharacters(number.Tail());
        }

        private string ProcessCurrentChar(string currentChar)
        {
            var regex = new Regex("^[A-Z]$");
            // 'A' is code 65, so 'A' becomes 10, 'F' 15, 'R' 27 and 'Z' 35. Each letter therefore
            // adds two digits, and "RF18" becomes "271518".
            return regex.Match(currentChar).Success 
                ? (currentChar[0] - 55).ToString(CultureInfo.InvariantCulture) 
                : currentChar;
        }
    }
}
