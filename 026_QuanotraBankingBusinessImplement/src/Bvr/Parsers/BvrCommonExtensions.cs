/*
 * Extracts BVR-related values from strings found in camt.054 messages. These values are rejection
 * codes, client postal account numbers, QR-IBANs, reference numbers, image references and mapped
 * transaction codes. Client numbers and references are validated or canonicalized through
 * utilities obtained from IFinanceUtilsFactory. "chdd-" EndToEndIds are split on dashes into a
 * client number and a reference.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Utils;

namespace Quanotra.Banking.Business.Implementation.Bvr.Parsers
{
    internal static class BvrCommonExtensions
    {
        /// <summary>
        /// The pattern matches a whole string of "?REJECT?" followed by exactly one digit. Group 1
        /// captures that digit, so "?REJECT?5" yields "5".
        /// </summary>
        private static readonly Regex RejectionCodePattern = new Regex(@"^\?REJECT\?([0-9])$");
        private static readonly string CHDD_Pattern = "chdd-";
        /// <summary>
        /// Maps incoming transaction codes to output codes. Some keep their value and others are
        /// renumbered, e.g. "03" becomes "02" and "04" becomes "11".
        /// </summary>
        private static readonly Dictionary<string, string> TransactionCodesTable = new Dictionary<string, string>() {
            { "01", "01" },
            { "03", "02" },
            { "04", "11" },
            { "11", "03" },
            { "14", "13" },
            { "21", "21" },
            { "23", "23" },
            { "31", "31" },
            { "06", "06" },
            { "46", "46" },
        };
        /// <summary>
        /// Returns the digit from the first line that matches the rejection pattern. Later lines
        /// are not checked, and null is returned when none matches.
        /// </summary>
        public static string ExtractRejectionCode(this IEnumerable<string> remittanceInfo)
        {
            if (remittanceInfo != null)
            {
                foreach (var info in remittanceInfo)
                {
                    if (!string.IsNullOrWhiteSpace(info))
                    {
                        var match = RejectionCodePattern.Match(info);
                        if (match.Success)
                        {
                            return match.Groups[1].Value;
                        }
                    }
                }
            }
            return null;
        }

        public static string ExtractClientBvrNumber(this string entryRef)
        {
            if (!string.IsNullOrWhiteSpace(entryRef))
            {
                IFinanceUtils financeUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreatePostalAccountUtils();
                // Only the text before the first '/' is tested, so "A/B" checks "A". The result is
                // canonicalized only if it is a valid postal account.
                string number = entryRef.Contains("/") ? entryRef.Split('/').First() : entryRef;
                if (financeUtils.IsValid(number))
                {
                    return financeUtils.Canonicalize(number);
                }
            }
            return null;
        }

        public static string ExtractClientQrIban(this string entryRef)
        {
            if (!string.IsNullOrWhiteSpace(entryRef))
            {
                Implementation.Utils.IbanUtils financeUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils() as Implementation.Utils.IbanUtils;
                // As with the BVR number, only the part before the first '/' is used. It is
                // returned canonicalized only when it is a QR-IBAN.
                string number = entryRef.Contains("/") ? entryRef.Split('/').First() : entryRef;
                if (financeUtils.IsQrIban(number))
                {
                    return financeUtils.Canonicalize(number);
                }
            }
            return null;
        }

        /// <summary>
        /// Only the first non-blank string is canonicalized as a reference number. It is not
        /// validated, and later strings are ignored.
        /// </summary>
        public static string ExtractBvrReferenceNumber(this IEnumerable<string> refs)
        {
            if (refs != null)
            {
                foreach (var info in refs)
                {
                    if (!string.IsNullOrWhiteSpace(info))
                    {
                        return InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateReferenceNumberUtils().Canonicalize(info);
                    }
                }
            }
            return null;
        }

        public static string ExtractClientBvrNumberFromEndToEnd(this string endToEndId)
        {
            if (!string.IsNullOrWhiteSpace(endToEndId)
                && endToEndId.StartsWith(CHDD_Pattern))
            {
                // Replace removes every "chdd-", not just the prefix. For "chdd-A-B" the remainder
                // is "A-B" and "A" is canonicalized as a postal account.
                return InterfaceProvider.Provide<IFinanceUtilsFactory>().CreatePostalAccountUtils().Canonicalize(endToEndId.Replace(CHDD_Pattern, "")
                    .Split('-')
                    .First());
            }
            return null;
        }

        /// <summary>
        /// Takes the second dash-separated part. Returns null when there is none, as with
        /// "chdd-123".
        /// </summary>
        public static string ExtractBvrReferenceNumberFromEndToEndId(this string endToEndId)
        {
            if (!string.IsNullOrWhiteSpace(endToEndId)
                && endToEndId.StartsWith(CHDD_Pattern))
            {
                // For "chdd-A-B-C" the reference is "B"; parts after the second are ignored.
                string reference = endToEndId.Replace(CHDD_Pattern, "")
                    .Split('-')
                    .Skip(1)
                    .FirstOrDefault();
                if (reference == null)
                {
                    return null;
                }
                return InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateReferenceNumberUtils().Canonicalize(reference);
            }
            return null;
        }

        /// <summary>
        /// An image reference is produced only when there is no client BVR number. The proprietary
        /// reference is preferred over the servicer reference. The chosen value is cut to 23
        /// characters and slashes become dashes, so "AB/CD" gives "AB-CD".
        /// </summary>
        public static string ExtractBvImageRef(string prtryRef, string acctSvcrRef, string clientBvrNumber)
        {
            if (clientBvrNumber == null)
            {
                if (prtryRef != null)
                {
                    return (prtryRef.Length > 23 ? prtryRef.Substring(0, 23) : prtryRef).Replace("/", "-");
                }
                if (acctSvcrRef != null)
                {
                    return (acctSvcrRef.Length > 23 ? acctSvcrRef.Substring(0, 23) : acctSvcrRef).Replace("/", "-");
                }
            }
            return null;
        }

        /// <summary>
        /// Codes missing from the table, and null, give null instead of throwing.
        /// </summary>
        public static string ExtractTransactionCode(this string code)
        {
            if (code != null
                && TransactionCodesTable.ContainsKey(code))
            {
                return TransactionCodesTable[code];
            }
            return null;
        }
    }
}
