/*
 * ISO information for format version 4. Its shape matches version 3: clearings and revision from
 * the base, plus channels, EBICS servers, CLX servers and an e-banking platform.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Quanotra.Pay.SixIbanTool
{
    public sealed class IsoInformationV4 : IsoInformation
    {
        /// <summary>
        /// Empty default: with no clearings, Match always returns false. Revision is 0, with no
        /// channels, EBICS or CLX servers, and no platform.
        /// </summary>
        public static readonly IsoInformation DefaultInformation = new IsoInformationV4(
            ImmutableList<string>.Empty,
            0,
            ImmutableList<string>.Empty,
            ImmutableList<EbicsServer>.Empty,
            ImmutableList<ClxServer>.Empty,
            null);

        /// <summary>
        /// Only the format version handed to the base, 4, differs from version 3. Null lists become
        /// empty immutable lists, the platform may stay null, and Json.NET can use this constructor
        /// by parameter name.
        /// </summary>
        public IsoInformationV4(IEnumerable<string> clearings, int revision, IEnumerable<string> availableChannels, IEnumerable<EbicsServer> ebicsServers, IEnumerable<ClxServer> clxServers, EBankingPlatform eBankingPlatform)
            : base(clearings, revision, 4)
        {
            EbicsServers      = ebicsServers      == null ? ImmutableList<EbicsServer>.Empty : ebicsServers.ToImmutableList();
            ClxServers        = clxServers        == null ? ImmutableList<ClxServer>.Empty   : clxServers.ToImmutableList();
            AvailableChannels = availableChannels == null ? ImmutableList<string>.Empty      : availableChannels.ToImmutableList();
            EBankingPlatform  = eBankingPlatform;
        }

        /// <summary>
        /// Keys are the property names, including ClxServers; the EBankingPlatform value may be
        /// null.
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
