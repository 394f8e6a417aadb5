using Quanotra.Banking.Model.Payment;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// IIban Account interface
    /// </summary>
    public interface IIbanAccount : IBankAccount
    {
        /// <summary>
        /// Create a copy of this instance using the given Iban
        /// </summary>
        /// <param name="iban">The Iban</param>
        /// <returns>A copy of this instance with the given iban</returns>
        IIbanAccount WithIban(string iban);

        /// <summary>
        /// Create a copy of this instance using a new eBanking URL
        /// </summary>
        /// <param name="eBankingUrl">The EBanking URL</param>
        /// <returns>A copy of this instance with the given EBanking URL</returns>
        IIbanAccount WithEBankingUrl(string eBankingUrl);

        /// <summary>
        /// Create a copy of this instance using a new generation options object
        /// </summary>
        /// <param name="generationOptions">The generation options</param>
        /// <returns>A copy of this instance with the given generation options</returns>
        IIbanAccount WithGenerationOptions(IOrderGenerationOptions generationOptions);

        /// <summary>
        /// Create a copy of this instance using a new accounting options object
        /// </summary>
        /// <param name="accountingOptions">The accounting options</param>
        /// <returns>A copy of this instance with the given accounting options</returns>
        IIbanAccount WithAccountingOptions(IAccountingOptions accountingOptions);

        /// <summary>
        /// Gets the Iban
        /// </summary>
        string Iban { get; }

        /// <summary>
        /// Gets the currency
        /// </summary>
        string Currency { get; }

        /// <summary>
        /// Gets the owner name
        /// </summary>
        string OwnerName { get; }

        /// <summary>
        /// Gets the owner address
        /// </summary>
        IAddress OwnerAddress { get; }

        /// <summary>
        /// Gets the generation options
        /// </summary>
        IOrderGenerationOptions GenerationOptions { get; }

        /// <summary>
        /// Gets the accounting options
        /// </summary>
        IAccountingOptions AccountingOptions { get; }

        /// <summary>
        /// Gets the EBanking URL
        /// </summary>
        string EBankingUrl { get; }

        /// <summary>
        /// Gets the path of the folder to where downloaded financial statements are stored.
        /// </summary>
        string DownloadsPath { get; }
    }

    /// <summary>
    /// IBAN accounting plan
    /// </summary>
    public interface IIbanAccountingPlan : IAccountingPlan
    {
        /// <summary>
        /// Gets the account that record the balance at a given time.
        /// </summary>
        IAccountingSettings Assets { get; }

        /// <summary>
        /// Gets the account used to record cas movements.
        /// </summary>
        IAccountingSettings Cash { get; }

        /// <summary>
        /// Gets the account that record transactions that have not yet been assigned to a balance sheet account.
        /// </summary>
        IAccountingSettings TransitUnknownDebits { get; }

        /// <summary>
        /// Gets the account that record transactions that have not yet been assigned to a balance sheet account.
        /// </summary>
        IAccountingSettings TransitUnknownCredits { get; }

        /// <summary>
        /// Gets the account that record transactions issued to the bank via e-banking. 
        /// </summary>
        IAccountingSettings TransitIssuedDebits { get; }

        /// <summary>
        /// Gets the account that dvrecord transactions issued to the bank via e-banking payroll transactions. 
        /// </summary>
        IAccountingSettings TransitIssuedSalaryDebits { get; }

        /// <summary>
        /// Gets the account that record the bank interests.
        /// </summary>
        IAccountingSettings Charges { get; }

        /// <summary>
        /// Gets the account that record the bank interests (with positive influence on the balance).
        /// </summary>
        IAccountingSettings PositiveInterests { get; }

        /// <summary>
        /// Gets the account that record the bank interests (with negative influence on the balance).
        /// 
        /// </summary>
        IAccountingSettings NegativeInterests { get; }

        /// <summary>
        /// Gets the accounting rules
        /// </summary>
        IEnumerable<ITransactionRule> Rules { get; }
    }
}
