/*
 * Update payload with status text and code, format version and revision, EBICS and CLX server
 * lists, an e-banking platform and available channel names.
 */
using System.Collections.Generic;

using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Pay
{
    public interface IUpdatesResponse
    {
        string Status { get; }

        int StatusCode { get; }

        string FormatVersion { get; }

        int Revision { get; }

        IEnumerable<IPayEbicsServer> EbicsServers { get; }

        IEnumerable<IClxServer> ClxServers { get; }

        IEBankingPlatform EBankingPlatform { get; }

        IEnumerable<string> AvailableChannels { get; }
    }
}
