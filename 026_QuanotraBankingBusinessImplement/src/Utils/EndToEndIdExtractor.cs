/*
 * Immutable pairing of a version string with the regex whose third capture group
 * ExtractCorrelationId returns for ids of that version.
 */
using System.Text.RegularExpressions;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal class EndToEndIdExtractor
    {
        public EndToEndIdExtractor(
            string version,
            Regex correlationIdPattern)
        {
            Version = version;
            CorrelationIdPattern = correlationIdPattern;
        }

        public string Version { get; }
        public Regex CorrelationIdPattern { get; }
    }
}
