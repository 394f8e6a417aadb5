using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using System;

namespace Quanotra.Banking.Model.Bvr
{
    /// <summary>
    /// IBvrNotification interface
    /// </summary>
    public interface IBvrNotification
    {
        /// <summary>
        /// Create a copy of this instance with a new Bvr Number
        /// </summary>
        /// <param name="bvrNumber">The Bvr number</param>
        /// <returns>A copy of this instance with a new Bvr Number</returns>
        IBvrNotification WithBvrNumber(string bvrNumber);

        /// <summary>
        /// Create a copy of this instance with a new Validation
        /// </summary>
        /// <param name="validation">The validation report to set</param>
        /// <returns>A copy of this instance with a new Validation</returns>
        IBvrNotification WithValidation(IValidationReport validation);

        /// <summary>
        /// Create a copy of this instance with a new V11 line
        /// </summary>
        /// <param name="v11Line">The v11 line to set</param>
        /// <returns>A copy of this instance with a new V11 line</returns>
        IBvrNotification WithV11Line(string v11Line);

        /// <summary>
        /// Create a copy of this instance with a new status
        /// </summary>
        /// <param name="status">The status to set</param>
        /// <returns> A copy of this instance with a new status</returns>
        IBvrNotification WithStatus(BvrStatuses status);

        /// <summary>
        /// Create a copy of this instance with a new Creditor
        /// </summary>
        /// <param name="creditor">The creditor to set</param>
        /// <returns>A copy of this instance with a new creditor</returns>
        IBvrNotification WithCreditor(IParty creditor);

        /// <summary>
        /// Gets the unique identifier of the BVR
        /// </summary>
        string Identification { get; }

        /// <summary>The notification status</summary>
        BvrStatuses Status { get; }

        /// <summary>The transaction type code ( Z76 or Z26 )</summary>
        string TransactionCode { get; }

        /// <summary>The bank transaction code</summary>
        string BankTransactionCode { get; }

        /// <summary>The credit indicaator</summary>
        bool IsCredit { get; }

        /// <summary>The reversal indicator</summary>
        bool? ReversalIndicator { get; }

        /// <summary>Gets the bvr bill number</summary>
        string ClientBvrNumber { get; }
        
        /// <summary>Gets the bvr bill qriban</summary>
        string ClientQrIban { get; }

        /// <summary>The BVR reference number</summary>
        string BvrReferenceNumber { get; }

        /// <summary>The amount currency</summary>
        string Currency { get; }

        /// <summary>The amount</summary>
        decimal Amount { get; }

        /// <summary>Gets the debtor party</summary>
        IParty Debtor { get; }
        
        /// <summary>Gets the creditor party</summary>
        IParty Creditor { get; }
        
        /// <summary>Gets the submission date</summary>
        DateTime? SubmissionDate { get; }
        
        /// <summary>Gets the processing date</summary>
        DateTime? ProcessingDate { get; }
        
        /// <summary>Gets the accounting date</summary>
        DateTime? AccountingDate { get; }

        /// <summary>The rejection code</summary>
        string RejectionCode { get; }

        /// <summary>The tax amount currency</summary>
        string TaxCurrency { get; }

        /// <summary>The tax amount, if any</summary>
        decimal? TaxAmount { get; }

        /// <summary>Gets the file name where the notification was extracted</summary>
        string FileName { get; }

        /// <summary>Gets the V11 line</summary>
        string V11Line { get; }

        /// <summary>Gets the image BvImageRef</summary>
        string BvImageRef { get; }
        
        /// <summary>Gets the validation report</summary>
        IValidationReport Validation { get; }
    }
}
