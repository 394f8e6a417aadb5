/*
 * ISO information for format version 2. It has the same shape as version 1: clearings and revision
 * from the base, plus channels, EBICS servers and an e-banking platform.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Quanotra.Pay.SixIbanTool
{
    public sealed class IsoInformationV2 : IsoInformation
    {
        /// <summary>
        /// Empty default: with no clearings, Match always returns false. Revision is 0, with no
        /// channels or servers and no platform.
        /// </summary>
        public static readonly IsoInformation DefaultInformation = new IsoInformationV2(
            ImmutableList<string>.Empty,
            0,
            ImmutableList<string>.Empty,
            ImmutableList<EbicsServer>.Empty,
            null);

        /// <summary>
        /// Only the format version handed to the base, 2, differs from version 1. Null lists become
        /// empty, the platform may stay null, and Json.NET can deserialize through this constructor
        /// by parameter name.
        /// </summary>
        public IsoInformationV2(IEnumerable<string> clearings, int revision, IEnumerable<string> availableChannels, IEnumerable<EbicsServer> ebicsServers, EBankingPlatform eBankingPlatform) : base(clearings, revision, 2)
        {
            EbicsServers = ebicsServers == null ? ImmutableList<EbicsServer>.Empty : ebicsServers.ToImmutableList();
            AvailableChannels = availableChannels == null ? ImmutableList<string>.Empty : availableChannels.ToImmutableList();
            EBankingPlatform = eBankingPlatform;
        }

        /// <summary>
        /// Keys are the property names, and the EBankingPlatform value may be null.
        /// </summary>
        public override Dictionary<string, object> GetContentAsDictionary()
        {
            return new Dictionary<string, object>()
            {
                [nameof(EBankingPlatform)] = EBankingPlatform,
                [nameof(EbicsServers)] = EbicsServers,
                [nameof(AvailableChannels)] = AvailableChannels,
            };
        }

        public IReadOnlyList<string> AvailableChannels { get; }

        public IReadOnlyList<EbicsServer> EbicsServers { get; }

        public EBankingPlatform EBankingPlatform { get; }
    }
}
