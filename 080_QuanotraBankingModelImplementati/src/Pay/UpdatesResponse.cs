/*
 * Immutable update response bundling status, format version, revision, EBICS and CLX server lists,
 * an e-banking platform and the available channels, all stored as given except the format version.
 */
using System.Collections.Generic;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Pay;

namespace Quanotra.Banking.Model.Implementation.Pay
{
    internal class UpdatesResponse : IUpdatesResponse
    {
        public UpdatesResponse(
            string status,
            int statusCode,
            string formatVersion,
            int revision,
            IEnumerable<IPayEbicsServer> ebicsServers,
            IEnumerable<IClxServer> clxServers,
            IEBankingPlatform eBankingPlatform,
            IEnumerable<string> availableChannels)
        {
            this.Status = status;
            this.StatusCode = statusCode;
            // A null format version falls back to "1"; any other value, including one that is not
            // a number, is kept as it is.
            this.FormatVersion = formatVersion ?? "1";
            this.Revision = revision;
            this.EbicsServers = ebicsServers;
            this.ClxServers = clxServers;
            this.EBankingPlatform = eBankingPlatform;
            this.AvailableChannels = availableChannels;
        }
        public string Status { get; }
        public int StatusCode { get; }
        public string FormatVersion { get; }
        public int Revision { get; }
        /// <summary>
        /// The sequences are stored as the same references the caller passed, not copied.
        /// </summary>
        public IEnumerable<IPayEbicsServer> EbicsServers { get; }
        public IEnumerable<IClxServer> ClxServers { get; }
        public IEBankingPlatform EBankingPlatform { get; }
        public IEnumerable<string> AvailableChannels { get; }
    }
}
