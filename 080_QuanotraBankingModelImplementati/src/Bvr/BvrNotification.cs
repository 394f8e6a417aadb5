/*
 * Immutable notification record with one property per constructor argument. Changes go through the
 * With methods, and each rebuilds a whole new instance from the current property values with
 * exactly one field replaced, so earlier references keep their old values. V11Line and Validation
 * are optional and default to null when not supplied. Reference members such as the two parties
 * and the validation report are carried over by reference, not copied.
 */
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using System;
namespace Quanotra.Banking.Model.Implementation.Bvr
{
    internal class BvrNotification : IBvrNotification
    {
        /// <summary>
        /// Takes 23 values by position, and many share a type (several strings and three nullable
        /// dates). Swapping two of them therefore still compiles, so argument order must be kept
        /// exactly, and every With method lists them in this same order.
        /// </summary>
        public BvrNotification(
            string identification, BvrStatuses status, string transactionCode, string bankTransactionCode, 
            bool isCredit, bool? reversalIndicator, string clientBvrNumber, string clientQrIban,
            string bvrReferenceNumber, string currency, decimal amount, IParty debtor, IParty creditor, 
            DateTime? submissionDate, DateTime? processingDate, DateTime? accountingDate,
            string rejectionCode, string taxCurrency, decimal? taxAmount,
            string bvImageRef, string fileName, string v11Line = null, IValidationReport validation = null)
        {
            this.Identification = identification;
            this.Status = status;
            this.TransactionCode = transactionCode;
            this.BankTransactionCode = bankTransactionCode;
            this.IsCredit = isCredit;
            this.ReversalIndicator = reversalIndicator;
            this.ClientBvrNumber = clientBvrNumber;
            this.ClientQrIban = clientQrIban;
            this.BvrReferenceNumber = bvrReferenceNumber;
            this.Currency = currency;
            this.Amount = amount;
            this.Debtor = debtor;
            this.Creditor = creditor;
            this.SubmissionDate = submissionDate;
            this.ProcessingDate = processingDate;
            this.AccountingDate = accountingDate;
            this.RejectionCode = rejectionCode;
            this.TaxCurrency = taxCurrency;
            this.TaxAmount = taxAmount;
            this.BvImageRef = bvImageRef;
            this.FileName = fileName;
            this.V11Line = v11Line;
            this.Validation = validation;
        }

        /// <summary>
        /// Replaces ClientBvrNumber, the seventh argument; BvrReferenceNumber and ClientQrIban are
        /// carried over unchanged.
        /// </summary>
        public IBvrNotification WithBvrNumber(string bvrNumber)
        {
            return new BvrNotification(
                this.Identification, this.Status, this.TransactionCode, this.BankTransactionCode,
                this.IsCredit, this.ReversalIndicator, bvrNumber, this.ClientQrIban, 
                this.BvrReferenceNumber, this.Currency, this.Amount, this.Debtor, this.Creditor, 
                this.SubmissionDate, this.ProcessingDate, this.AccountingDate,
                this.RejectionCode, this.TaxCurrency, this.TaxAmount,
                this.BvImageRef, this.FileName, this.V11Line, this.Validation);
        }

        /// <summary>
        /// Returns a copy with the given report attached; passing null clears the validation on the
        /// copy.
        /// </summary>
        public IBvrNotification WithValidation(IValidationReport validation)
        {
            return new BvrNotification(
                this.Identification, this.Status, this.TransactionCode, this.BankTransactionCode,
                this.IsCredit, this.ReversalIndicator, this.ClientBvrNumber, this.ClientQrIban, 
                this.BvrReferenceNumber, this.Currency, this.Amount, this.Debtor, this.Creditor,
                this.SubmissionDate, this.ProcessingDate, this.AccountingDate,
                this.RejectionCode, this.TaxCurrency, this.TaxAmount,
                this.BvImageRef, this.FileName, this.V11Line, validation);
        }
        /// <summary>
        /// Replaces only V11Line, the second-to-last argument.
        /// </summary>
        public IBvrNotification WithV11Line(string v11Line)
        {
            return new BvrNotification(
                this.Identification, this.Status, this.TransactionCode, this.BankTransactionCode,
                this.IsCredit, this.ReversalIndicator, this.ClientBvrNumber, this.ClientQrIban, 
                this.BvrReferenceNumber, this.Currency, this.Amount, this.Debtor, this.Creditor, 
                this.SubmissionDate, this.ProcessingDate, this.AccountingDate,
                this.RejectionCode, this.TaxCurrency, this.TaxAmount,
                this.BvImageRef, this.FileName, v11Line, this.Validation);
        }
        /// <summary>
        /// The receiver keeps its old status, so callers must use the returned instance to see the
        /// new one.
        /// </summary>
        public IBvrNotification WithStatus(BvrStatuses status)
        {
            return new BvrNotification(
                this.Identification, status, this.TransactionCode, this.BankTransactionCode,
                this.IsCredit, this.ReversalIndicator, this.ClientBvrNumber, this.ClientQrIban,
                this.BvrReferenceNumber, this.Currency, this.Amount, this.Debtor, this.Creditor, 
                this.SubmissionDate, this.ProcessingDate, this.AccountingDate,
                this.RejectionCode, this.TaxCurrency, this.TaxAmount,
                this.BvImageRef, this.FileName, this.V11Line, this.Validation);
        }
        /// <summary>
        /// Swaps only the creditor party; Debtor stays the same reference.
        /// </summary>
        public IBvrNotification WithCreditor(IParty creditor)
        {
            return new BvrNotification(
                this.Identification, this.Status, this.TransactionCode, this.BankTransactionCode,
                this.IsCredit, this.ReversalIndicator, this.ClientBvrNumber, this.ClientQrIban,
                this.BvrReferenceNumber, this.Currency, this.Amount, this.Debtor, creditor, 
                this.SubmissionDate, this.ProcessingDate, this.AccountingDate,
                this.RejectionCode, this.TaxCurrency, this.TaxAmount,
                this.BvImageRef, this.FileName, this.V11Line, this.Validation);
        }
        /// <summary>
        /// A new property must be added to the constructor and to every With method, or those
        /// copies will drop its value.
        /// </summary>
        public string Identification { get; }
        public BvrStatuses Status { get; }
        public string TransactionCode { get; }
        public string BankTransactionCode { get; }
        public bool IsCredit { get; }
        public bool? ReversalIndicator { get; }
        public string ClientBvrNumber { get; }
        public string ClientQrIban { get; }
        public string BvrReferenceNumber { get; }
        public string Currency { get; }
        public decimal Amount { get; }
        public IParty Debtor { get; }
        public IParty Creditor { get; }
        public DateTime? SubmissionDate { get; }
        public DateTime? ProcessingDate { get; }
        public DateTime? AccountingDate { get; }
        public string RejectionCode { get; }
        public string TaxCurrency { get; }
        public decimal? TaxAmount { get; }
        public string FileName { get; }
        public string V11Line { get; }
        public string BvImageRef { get; }
        public IValidationReport Validation { get; }
    }
}
