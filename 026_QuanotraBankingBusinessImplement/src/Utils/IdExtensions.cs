/*
 * Recovers GUIDs and sequence numbers from message and payment-information ids. TryExtractGuid
 * tries the message id first and falls back to the payment-information id. Each extractor returns
 * Guid.Empty or null instead of throwing. Message ids starting with MSG use a legacy layout: three
 * capital letters followed by 32 characters. Other ids carry 32 characters followed by a
 * three-digit sequence. Two further checks recognise salary ids by a CRE- prefix, a colon and
 * numbers.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal static class IdExtensions
    {
        private static readonly Regex LegacyMsgPattern = new Regex("^[A-Z]{3,3}(.+)$");
        /// <summary>
        /// The lazy group leaves the final three digits outside the capture. So a 32-character GUID
        /// followed by "007" captures the GUID text, and the sequence pattern below yields 7.
        /// </summary>
        private static readonly Regex SequencedMsgPattern = new Regex("^(.+?)[0-9]{3,3}$");
        private static readonly Regex SequencedMsgSequencePattern = new Regex("^.+?([0-9]{3,3})$");
        private static readonly Regex SalaryMsgPattern = new Regex("^CRE-.+?:[0-9]{1,}$");
        /// <summary>
        /// The message pattern accepts, for example, "CRE-x:12"; this payment-information pattern
        /// needs a dotted suffix, as in "CRE-x:12.3".
        /// </summary>
        private static readonly Regex SalaryPmtInfPattern = new Regex("^CRE-.+?:[0-9]{1,}\\.[0-9]{1,}$");

        public static Guid TryExtractGuid(this string? msgId, string? pmtInfId = null)
        {
            var msgIdGuid = ExtractMsgIdGuid(msgId);
            // Guid.Empty serves as the "not found" marker, so only then is the payment-information
            // id tried.
            if (msgIdGuid != Guid.Empty)
            {
                return msgIdGuid;
            }

            return ExtractPmtInfIdGuid(pmtInfId);
        }

        public static Guid ExtractMsgIdGuid(this string? element)
        {
            if (element != null)
            {
                var match = element.StartsWith("MSG")
                    ? LegacyMsgPattern.Match(element)
                    : SequencedMsgPattern.Match(element);

                // A 32-character capture is the hyphen-free hex form of a GUID. If the characters
                // are not hex, the Guid constructor throws and the method falls back to
                // Guid.Empty.
                if (match.Success && match.Groups[1].Value.Length == 32)
                {
                    try
                    {
                        return new Guid(match.Groups[1].Value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return Guid.Empty;
        }

        public static int? ExtractMsgIdSequenceNumber(this string? element)
        {
            // Ids starting with MSG use the legacy layout without a sequence, so they return null.
            if (element != null && !element.StartsWith("MSG"))
            {
                var match = SequencedMsgSequencePattern.Match(element);
                if (match.Success && match.Groups[1].Value.Length == 3)
                {
                    try
                    {
                        return int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return null;
        }

        public static bool IsSalaryMsgId(this string? element)
        {
            return element != null && SalaryMsgPattern.Match(element).Success;
        }

        public static bool IsSalaryPmtInfId(this string? element)
        {
            return element != null && SalaryPmtInfPattern.Match(element).Success;
        }
        
        private static Guid ExtractPmtInfIdGuid(this string? element)
        {
            // Ids starting with PMT are skipped entirely; unlike message ids, they have no legacy
            // branch.
            if (element != null && !element.StartsWith("PMT"))
            {
                var match = SequencedMsgPattern.Match(element);

                if (match.Success && match.Groups[1].Value.Length == 32)
                {
                    try
                    {
                        return new Guid(match.Groups[1].Value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return Guid.Empty;
        }
    }
}
