/*
 * Validates and inspects IBANs. IsValid first runs the IBAN4Net validator on the canonical form.
 * If that throws, the IBAN is still accepted when it starts with a listed country code and passes
 * a local modulo 97 check. IsQrIban recognises CH and LI IBANs whose institution id lies between
 * 30000 and 31999. GetBankCode asks the library for the bank code and turns failures into null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Numerics;
using Quanotra.Banking.Base.Extensions;
using SinKien.IBAN4Net;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal class IbanUtils : FinanceUtils
    {
        /// <summary>
        /// Country prefixes that fall back to the local checksum when the library rejects the IBAN.
        /// Only the first two characters of the canonical IBAN are compared.
        /// </summary>
        private readonly IEnumerable<string> UnsupportedCountries = new List<string>
        {
            "DZ", "AO", "BJ", "BF", "BI", "CM", "CV", "IR", "CI",
            "MG", "ML", "MZ", "SN", "IE",
        };

        public override bool IsValid(string number)
        {
            var canonicalizedIban = Canonicalize(number);
            
            try
            {
                SinKien.IBAN4Net.IbanUtils.Validate(canonicalizedIban);
                return true;
            }
            catch (System.Exception)
            {
                return UnsupportedCountries.Any(country => canonicalizedIban.StartsWith(country))
                    && IsChecksumCorrect(canonicalizedIban);
            }
        }

        public override string Canonicalize(string number)
        {
            return string.IsNullOrWhiteSpace(number)
                ? number
                : number.Replace(" ", "").ToUpperInvariant();
        }

        public bool IsQrIban(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                return false;
            }

            var canonicalized = Canonicalize(number);
            // At least ten characters are required because characters at indexes 4 to 8 are read
            // below.
            if (canonicalized.Length >= 10)
            {
                var countryCode = canonicalized.Substring(0, 2);
                if (countryCode == "CH" || countryCode == "LI")
                {
                    // Reads the five characters after the country code and check digits. Example:
                    // "CH4431999123000889012" gives 31999, which is in range, so the result is
                    // true. Non-digits there make Int32.Parse throw, and that exception is not
                    // caught here.
                    var qrIid = Int32.Parse(canonicalized.Substring(4, 5), CultureInfo.InvariantCulture);
                    if (qrIid >= 30000 && qrIid <= 31999)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        public string? GetBankCode(string number)
        {
            var canonicalizedIban = Canonicalize(number);
            
            try
            {
                return SinKien.IBAN4Net.IbanUtils.GetBankCode(canonicalizedIban);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        private bool IsChecksumCorrect(string? iban)
        {
            // A null or very short IBAN cannot carry a valid checksum.
            if (iban == null || iban.Length < 5)
            {
                return false;
            }
            
            // Moves the country code and check digits to the end, e.g. "DZ58ABC" becomes
            // "ABCDZ58".
            var textForCalculation = iban.Substring(4) + iban.Substring(0, 4);

            var filteredText = new StringBuilder();
            foreach (var c in textForCalculation)
            {
                if (c >= '0' && c <= '9')
                {
                    filteredText.Append(c);
                }
                else if (c >= 'A' && c <= 'Z')
                {
                    // 'A' becomes "10" and 'Z' becomes "35", so each letter always adds two
                    // digits. Characters other than A–Z and 0–9 are dropped.
                    filteredText.Append((c - 65 + 10).ToString("00", CultureInfo.InvariantCulture));
                }
            }

            // BigInteger holds the full number, which is far longer than a long could store. The
            // check passes only when the remainder is 1.
            return BigInteger.Parse(filteredText.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture) % 97 == 1;
        }
    }
}
