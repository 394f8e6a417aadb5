/*
 * Holds four values on top of the clearings and revision handed to the base constructor: available
 * channels, EBICS servers, CLX servers and an e-banking platform. The constructor turns each
 * incoming sequence into an immutable list. GetContentAsDictionary hands those four values out
 * keyed by their property names.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Quanotra.Pay.SixIbanTool
{
    public sealed class IsoInformationV5 : IsoInformation
    {
        public IsoInformationV5(IEnumerable<string> clearings, int revision,
            IEnumerable<string> availableChannels,
            IEnumerable<EbicsServer> ebicsServers,
            IEnumerable<ClxServer> clxServers,
            EBankingPlatform eBankingPlatform)
            : base(clearings, revision, 5)
        {
            // A null sequence becomes an empty list, so the three list properties are never null,
            // and later changes to the caller's collection do not reach this object.
            EbicsServers = ebicsServers?.ToImmutableList() ?? ImmutableList<EbicsServer>.Empty;
            ClxServers = clxServers?.ToImmutableList() ?? ImmutableList<ClxServer>.Empty;
            AvailableChannels = availableChannels?.ToImmutableList() ?? ImmutableList<string>.Empty;
            // The platform is stored as given, with no substitute for null; DefaultInformation
            // passes null here.
            this.EBankingPlatform = eBankingPlatform;
        }

        /// <summary>
        /// Only the four values this class adds go into the dictionary; clearings and revision are
        /// left out.
        /// </summary>
        public override Dictionary<string, object> GetContentAsDictionary()
        {
            return new Dictionary<string, object>()
            {
                {
                    "EBankingPlatform", EBankingPlatform
                },
                {
                    "EbicsServers", EbicsServers
                },
                {
                    "ClxServers", ClxServers
                },
                {
                    "AvailableChannels", AvailableChannels
                }
            };
        }
        public static readonly IsoInformation DefaultInformation = new IsoInformationV5(
            ImmutableList<string>.Empty,
            0,
            ImmutableList<string>.Empty,
            ImmutableList<EbicsServer>.Empty,
            ImmutableList<ClxServer>.Empty,
            null);

        public IReadOnlyList<string> AvailableChannels { get; }
        public IReadOnlyList<EbicsServer> EbicsServers { get; }
        public IReadOnlyList<ClxServer> ClxServers { get; }
        public EBankingPlatform EBankingPlatform { get; }
    }
}
