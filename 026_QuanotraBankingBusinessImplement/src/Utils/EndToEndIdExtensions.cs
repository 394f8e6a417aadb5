/*
 * Extracts a correlation id from an end-to-end id, with the instruction id as a fallback.
 * ExtractInfo splits an id containing CR plus two digits into a version and the data that follows.
 * ExtractCorrelationId uses the instruction id, minus its first three characters, only when the
 * end-to-end id yields nothing. It then applies the extractor registered for that version and
 * returns its third capture group, or an empty string.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    public static class EndToEndIdExtensions
    {
        /// <summary>
        /// Not anchored, so "CR" plus two digits may occur anywhere. Group 1 is the two-digit
        /// version and group 2 is everything after it.
        /// </summary>
        private static readonly Regex CRE_Pattern = new Regex("CR([0-9]{2,2})(.*)");
        private static readonly Regex Instr_CRE_Pattern = new Regex("INSCR([0-9]{2,2})(.*)");

        /// <summary>
        /// Only version "01" is registered. Example: "CR01U0123456000654321:X1234567" gives data
        /// "U0123456000654321:X1234567" and correlation id "X1234567".
        /// </summary>
        private static readonly EndToEndIdExtractor[] Extractors =
        {
            new EndToEndIdExtractor(
                "01",
                new Regex("^U0([0-9]{6,6})000([0-9]{6,6}):(.[0-9]{7,9})$")),
        };

        public static bool HasCresusFormat(this string endToEndId)
        {
            return !string.IsNullOrWhiteSpace(endToEndId) && CRE_Pattern.Match(endToEndId).Success;
        }
        
        public static bool HasInstructedCresusFormat(this string instrId)
        {
            return !string.IsNullOrWhiteSpace(instrId) && Instr_CRE_Pattern.Match(instrId).Success;
        }

        public static string? ExtractEndToEndId(this string instrId)
        {
            // Drops exactly three characters, so "INSCR01..." becomes "CR01...". Blank input, or
            // input of three characters or fewer, gives null.
            return !string.IsNullOrWhiteSpace(instrId) && instrId.Length > 3
                ? instrId.Substring(3)
                : null;
        }

        public static string ExtractCorrelationId(
            this string? endToEndId,
            string? instrId)
        {
            var idExtraction = endToEndId.ExtractInfo();
            if (idExtraction == null && instrId.HasInstructedCresusFormat())
            {
                idExtraction = instrId.ExtractEndToEndId().ExtractInfo();
            }
            
            if (idExtraction != null)
            {
                var version = idExtraction.Item1;
                var endToEndIdData = idExtraction.Item2;
                
                // SingleOrDefault would throw if two extractors shared a version. An unknown
                // version yields null and falls through to the empty result.
                var extractor = Extractors.SingleOrDefault(extr => extr.Version == version);
                if (extractor != null)
                {
                    var correlationIdMatch = extractor.CorrelationIdPattern.Match(endToEndIdData);
                    // Groups.Count includes group 0, so 4 means the three captures of the version
                    // pattern.
                    if (correlationIdMatch.Success &&
                        correlationIdMatch.Groups.Count == 4)
                    {
                        return correlationIdMatch.Groups[3].Value;
                    }
                }
            }

            // Callers receive an empty string, never null, when no correlation id is found.
            return "";
        }

        private static Tuple<string, string>? ExtractInfo(this string? endToEndId)
        {
            if (string.IsNullOrWhiteSpace(endToEndId))
            {
                return null;
            }

            var versionMatch = CRE_Pattern.Match(endToEndId);
            if (versionMatch.Success &&
                versionMatch.Groups.Count == 3)
            {
                return new Tuple<string, string>(versionMatch.Groups[1].Value, versionMatch.Groups[2].Value);
            }

            return null;
        }
    }
}
