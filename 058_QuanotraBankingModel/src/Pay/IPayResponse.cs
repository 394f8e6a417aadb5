/*
 * Read-only response contract carrying status text with a numeric code, a revision, bank and
 * branch records, an EBICS server, a platform and available channel names.
 */
using Quanotra.Banking.Model.Account;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Pay
{
    public interface IPayResponse
    {
        string Status { get; }
        int StatusCode { get; }
        int Revision { get; }
        IPayBank Bank { get; }
        /// <summary>
        /// The branch reuses the same IPayBank type as Bank.
        /// </summary>
        IPayBank BankBranch { get; }
        IEbicsServer EbicsServer { get; }
        IEBankingPlatform EFinancePlatform { get; }
        IEnumerable<string> AvailableChannels { get; }
    }
}
