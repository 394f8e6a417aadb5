using Quanotra.Banking.Model.Payment;
using System;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// Bvr Account
    /// </summary>
    public interface IBvrAccount : IBankAccount
    {
        /// <summary>
        /// Create a copy of this instance using a new QrIban
        /// </summary>
        /// <param name="qrIban">The Qrbil Iban</param>
        /// <returns>A copy of this instance using a new QrIban</returns>
        IBvrAccount WithQrIban(string qrIban);

        /// <summary>
        /// Create a copy of this instance using a new BvrNumber
        /// </summary>
        /// <param name="bvrNumber">The Bvr number</param>
        /// <returns>A copy of this instance using a new BvrNumber</returns>
        IBvrAccount WithBvrNumber(string bvrNumber);


        /// <summary>
        /// Gets the Bvr number
        /// </summary>
        string BvrNumber { get; }

        /// <summary>
        /// Gets the Qrbill Iban
        /// </summary>
        string QrIban { get; }

        /// <summary>
        /// Gets the identification of associated Iban account
        /// </summary>
        Guid IbanAccountId { get; }

        /// <summary>
        /// Gets the Cresus prefix file name
        /// </summary>
        string CresusFilePrefix { get; }

        /// <summary>
        /// Gets the reference number format
        /// </summary>
        IBvrReferenceFormat ReferenceFormat { get; }

        /// <summary>
        /// Gets the beneficiary name
        /// </summary>
        string BeneficiaryName { get; }
        
        /// <summary>
        /// Gets the beneficiary address
        /// </summary>
        IAddress BeneficiaryAddress { get; }
    }

    /// <summary>
    /// The accounting plan of a BVR account. A BVR account books only issued credits, on a transit
    /// account, before they are allocated to a balance account, unlike the many accounts of an IBAN
    /// plan.
    /// </summary>
    public interface IBvrAccountingPlan : IAccountingPlan
    {
        /// <summary>
        /// Gets the account that records the credits of transactions in V11 mode
        /// (before the transactions are allocated to a balance account).
        /// </summary>
        Account.IAccountingSettings TransitIssuedCredits { get; }
    }
    
    /// <summary>
    /// Bvr reference number format
    /// </summary>
    public interface IBvrReferenceFormat
    {
        /// <summary>
        /// Gets the 3-digit prefix
        /// </summary>
        string Prefix { get; }
        
        /// <summary>
        /// Gets the reference number size
        /// </summary>
        int ReferenceNumberSize { get; }

        /// <summary>
        /// Indicates if a custom format was defined.
        /// </summary>
        bool IsCustom { get; }

        
        /// <summary>
        /// Gets the bill start position
        /// </summary>
        int BillPositionStart { get; }

        /// <summary>
        /// Gets the bill end position
        /// </summary>
        int BillPositionEnd { get; }

        /// <summary>
        /// Gets the bill client position start
        /// </summary>
        int? ClientPositionStart { get; }

        /// <summary>
        /// Gets the bill client position end
        /// </summary>
        int? ClientPositionEnd { get; }

        /// <summary>
        /// Gets the recall group position
        /// </summary>
        int? RecallPosition { get; }
    }
}
