using System.Collections.Generic;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// IAccountingAccount interface
    /// </summary>
    public interface IAccountingAccount
    {
        /// <summary>
        /// Gets the account number
        /// </summary>
        string Number { get; }

        /// <summary>
        /// Gets the account category
        /// </summary>
        AccountingAccountCategory Category { get; }

        /// <summary>
        /// Gets the account names
        /// </summary>
        IDictionary<string, string> Names { get; }

        /// <summary>
        /// Gets the account vat code
        /// </summary>
        string VatCode { get; }

        /// <summary>
        /// Gets the account analytical code
        /// </summary>
        string AnalyticCode { get; }

        /// <summary>
        /// Gets the account currency
        /// </summary>
        string Currency { get; }

        /// <summary>
        /// Gets the account hash
        /// </summary>
        string Hash { get; }
    }
}
