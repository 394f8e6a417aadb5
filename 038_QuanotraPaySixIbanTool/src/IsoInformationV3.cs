/*
 * ISO information for format version 3. Beyond channels, EBICS servers and an e-banking platform,
 * it carries a list of CLX servers, whose client secrets are already held as encrypted Base64
 * text.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Quanotra.Pay.SixIbanTool
{
    public sealed class IsoInformationV3 : IsoInformation
    {
        /// <summary>
        /// Empty default: with no clearings, Match always returns false. Revision is 0, with no
        /// channels, EBICS or CLX servers, and no platform.
        /// </summary>
        public static readonly IsoInformation DefaultInformation = new IsoInformationV3(
            ImmutableList<string>.Empty,
            0,
            ImmutableList<string>.Empty,
            ImmutableList<EbicsServer>.Empty,
            ImmutableList<ClxServer>.Empty,
            null);

        /// <summary>
        /// Every null list, including clxServers, becomes an empty immutable list, while the
        /// platform may stay null. Json.NET can deserialize through this constructor by matching
        /// property names to parameters.
        /// </summary>
        public IsoInformationV3(IEnumerable<string> clearings, int revision, IEnumerable<string> availableChannels, IEnumerable<EbicsServer> ebicsServers, IEnumerable<ClxServer> clxServers, EBankingPlatform eBankingPlatform)
            : base(clearings, revision, 3)
        {
            EbicsServers = ebicsServers == null ? ImmutableList<EbicsServer>.Empty : ebicsServers.ToImmutableList();
            ClxServers = clxServers == null ? ImmutableList<ClxServer>.Empty : clxServers.ToImmutableList();
            AvailableChannels = availableChannels == null ? ImmutableList<string>.Empty : availableChannels.ToImmutableList();
            EBankingPlatform = eBankingPlatform;
        }

        /// <summary>
        /// Keys are the property names, with ClxServers added to the version 1 set; the
        /// EBankingPlatform value may be null.
        /// </summary>
        public override Dictionary<string, object> GetContentAsDictionary()
        {
            return new Dictionary<string, object>()
            {
                [nameof(EBankingPlatform)] = EBankingPlatform,
                [nameof(EbicsServers)]     = EbicsServers,
                [nameof(ClxServers)]       = ClxServers,
                [nameof(AvailableChannels)]    = AvailableChannels,
            };
        }

        public IReadOnlyList<string> AvailableChannels { get; }

        public IReadOnlyList<EbicsServer> EbicsServers { get; }

        public IReadOnlyList<ClxServer> ClxServers { get; }

        public EBankingPlatform EBankingPlatform { get; }
    }
}
