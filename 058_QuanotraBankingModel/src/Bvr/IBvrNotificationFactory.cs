using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Payment;
using System;

namespace Quanotra.Banking.Model.Bvr
{
    /// <summary>
    /// The IBvrNotificationFactory interface
    /// </summary>
    public interface IBvrNotificationFactory : IJsonSerializable<IBvrNotification>
    {
        /// <summary>
        /// Create a new  <see cref="IBvrNotification"/> instance
        /// </summary>
        /// <param name="identification">The unique identifier of the BVR</param>
        /// <param name="status">The notification status</param>
        /// <param name="transactionCode">The transaction code</param>
        /// <param name="bankTransactionCode">The bank transaction code</param>
        /// <param name="isCredit">The credit indicator</param>
        /// <param name="reversalIndicator">The reversal indicator</param>
        /// <param name="clientBvrNumber">The client BVR number</param>
        /// <param name="clientQrIban">The client Qr Iban</param>
        /// <param name="bvrReferenceNumber">The BVR reference number</param>
        /// <param name="currency">The amount currency</param>
        /// <param name="amount">The amount</param>
        /// <param name="debtor">The debtor</param>
        /// <param name="creditor">The creditor</param>
        /// <param name="submissionDate">The submission date</param>
        /// <param name="processingDate">The processing date</param>
        /// <param name="comptabilisationDate">The comptabilisation date</param>
        /// <param name="rejectionCode">The rejection code</param>
        /// <param name="taxCurrency">The tax currency</param>
        /// <param name="taxAmount">The tax amount</param>
        /// <param name="bvImageRef">The Bv image ref</param>
        /// <param name="fileName">The file name</param>
        /// <returns>An instance of <see cref="IBvrNotification"/></returns>
        IBvrNotification Create(string identification, BvrStatuses status, string transactionCode, string bankTransactionCode, bool isCredit, bool? reversalIndicator, string clientBvrNumber, string clientQrIban, string bvrReferenceNumber, string currency, decimal amount, IParty debtor, IParty creditor, DateTime? submissionDate, DateTime? processingDate, DateTime? comptabilisationDate, string rejectionCode, string taxCurrency, decimal? taxAmount, string bvImageRef, string fileName);
    }
}
