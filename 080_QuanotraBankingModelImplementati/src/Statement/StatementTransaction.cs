/*
 * Holds one booked statement transaction as an immutable value: every property is get-only and set
 * once by the constructor. Each With method builds a fresh StatementTransaction that passes all
 * current values through except the one it replaces, and leaves the receiver untouched. Amount and
 * charge updates build new AmountInfo objects here. The accounting-related With methods instead
 * hand the change to the nested IAccountingInfo's own With method and store the instance that
 * comes back. Referenced objects such as the detail sequence, the transaction codes and the
 * validation report are passed along by reference, so old and new instances share them.
 */
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Validation;

using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Statement
{
    /// <summary>
    /// Outside code sees this class only through IStatementTransaction. Callers that chain With
    /// calls must keep each returned instance, because the instance they call on never changes.
    /// </summary>
    internal class StatementTransaction : IStatementTransaction
    {
        /// <summary>
        /// Stores each argument as given, with no null checks or validation; the accounting With
        /// methods are what later require AccountingInfo to be non-null. Arguments are positional,
        /// and several neighbours share a type: iban, bvrNumber and qrIban are three strings in a
        /// row, bookingDate and valueDate are two nullable dates, and totalAmount and totalCharges
        /// are two IAmountInfo. A swapped argument in any With method therefore still compiles and
        /// quietly moves data between fields.
        /// </summary>
        public StatementTransaction
        (
            string identification,
            TransactionStatus status,
            TransactionType type,
            string matchingRule,
            string iban,
            string bvrNumber,
            string qrIban,
            bool isCredit,
            bool? reversalIndicator,
            IBankTransactionCodes transactionCodes,
            DateTime? bookingDate,
            DateTime? valueDate,
            IAmountInfo totalAmount,
            IAmountInfo totalCharges,
            string additionalInformation,
            IAccountingInfo accountingInfo,
            string templateIdentification,
            IEnumerable<IStatementTransactionDetail> details,
            IValidationReport validation
        )
        {
            this.Identification = identification;
            this.Status = status;
            this.Type = type;
            this.MatchingRule = matchingRule;
            this.Iban = iban;
            this.BvrNumber = bvrNumber;
            this.QrIban = qrIban;
            this.IsCredit = isCredit;
            this.ReversalIndicator = reversalIndicator;
            this.TransactionCodes = transactionCodes;
            this.BookingDate = bookingDate;
            this.ValueDate = valueDate;
            this.TotalAmount = totalAmount;
            this.TotalCharges = totalCharges;
            this.AdditionalInformation = additionalInformation;
            this.AccountingInfo = accountingInfo;
            this.TemplateIdentification = templateIdentification;
            // The sequence itself is kept, not copied. If the caller later changes the underlying
            // collection, this transaction and every instance derived from it by With calls see
            // that change.
            this.Details = details;
            this.Validation = validation;
        }

        /// <summary>
        /// Replaces only Status. The new instance shares every reference-typed value with this one,
        /// including AccountingInfo and Details. For example, calling it on a transaction whose
        /// Status is A returns a transaction with the given status, while the original still
        /// reports A.
        /// </summary>
        public IStatementTransaction WithStatus(TransactionStatus status)
        {
            return new StatementTransaction
            (
                this.Identification,
                status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );
        }

        /// <summary>
        /// Same pattern as WithStatus, applied to Type. No link between Type and Status is enforced
        /// here, so any combination the caller passes is accepted.
        /// </summary>
        public IStatementTransaction WithType(TransactionType type)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );
        }

        /// <summary>
        /// Stores the string as passed, with no normalisation, including null or empty; passing
        /// null clears the rule on the copy.
        /// </summary>
        public IStatementTransaction WithMatchingRule(string matchingRule)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                matchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );
        }

        /// <summary>
        /// Changes Iban only. QrIban is a separate field that this method leaves as it was, and no
        /// With method in this class replaces QrIban, so it stays whatever the constructor
        /// received.
        /// </summary>
        public IStatementTransaction WithIban(string iban)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );
        }

        /// <summary>
        /// Replaces BvrNumber and nothing else. The BvrNumber of each detail in Details is not
        /// touched, so the transaction value and the detail values can differ after this call.
        /// </summary>
        public IStatementTransaction WithBvrNumber(string bvrNumber)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                bvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );
        }

        /// <summary>
        /// Builds a new AmountInfo for TotalAmount, where the optional original values fall back to
        /// the current ones. A null originalAmount takes TotalAmount's OriginalAmount, and when
        /// originalCurrency.EnsureNull() yields null the old OriginalCurrency is used. Because of
        /// ?., both fall back to null when TotalAmount itself is null. Example: TotalAmount is 100
        /// with original 90 in another currency; WithAmount(120, "CHF") gives amount 120 in CHF and
        /// keeps the original 90 and its currency. Since null means keep, this method cannot clear
        /// an original amount that is already set.
        /// </summary>
        public IStatementTransaction WithAmount(decimal amount, string currency, decimal? originalAmount = default(decimal?), string originalCurrency = default(string))
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                new AmountInfo(amount, currency, originalAmount ?? this.TotalAmount?.OriginalAmount, originalCurrency.EnsureNull() ?? this.TotalAmount?.OriginalCurrency),
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );
        }

        /// <summary>
        /// Replaces TotalCharges with a new AmountInfo built from amount and currency alone. Unlike
        /// WithAmount, it passes no original amount or currency, so any such values on the old
        /// charges are not carried over. TotalAmount is left as it is, so charges and amount are
        /// not reconciled here.
        /// </summary>
        public IStatementTransaction WithCharges(decimal amount, string currency)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                new AmountInfo(amount, currency),
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );
        }

        /// <summary>
        /// Delegates to AccountingInfo.WithManagement and stores the IAccountingInfo it returns, so
        /// that implementation decides how the value is applied. AccountingInfo must be non-null
        /// here. Unlike TotalAmount in WithAmount, it is dereferenced without ?., so a null one
        /// throws NullReferenceException.
        /// </summary>
        public IStatementTransaction WithManagement(TransactionManagement management)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo.WithManagement(management),
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );

        }

        /// <summary>
        /// Counterpart of WithManagement for the CustomTransactionManagement value. It calls a
        /// separate IAccountingInfo method rather than WithManagement.
        /// </summary>
        public IStatementTransaction WithCustomManagement(CustomTransactionManagement customManagement)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo.WithCustomManagement(customManagement),
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );

        }

        /// <summary>
        /// Passes both account numbers in one call, transit first and assets second, matching the
        /// order of IAccountingInfo.WithAccountingNumbers. Both are strings, so a swapped pair
        /// compiles without warning.
        /// </summary>
        public IStatementTransaction WithAccountingNumbers(string transitAccount, string assetsAccount)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo.WithAccountingNumbers(transitAccount, assetsAccount),
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );

        }

        /// <summary>
        /// Same two-string call as WithAccountingNumbers, but routed to the custom variant. The
        /// parameter names carry no custom prefix, so only the method name decides which pair is
        /// written.
        /// </summary>
        public IStatementTransaction WithCustomAccountingNumbers(string transitAccount, string assetsAccount)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo.WithCustomAccountingNumbers(transitAccount, assetsAccount),
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );
        }

        /// <summary>
        /// Forwards a single group number to AccountingInfo. The details in Details keep their own
        /// AccountingInfo and are passed on unchanged, so a group number set here is not pushed
        /// down to them.
        /// </summary>
        public IStatementTransaction WithGroupNumber(string groupNumber)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo.WithGroupNumber(groupNumber),
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );
        }

        /// <summary>
        /// Routes to WithCustomGroupNumber on AccountingInfo rather than WithGroupNumber; that
        /// implementation decides which stored value changes.
        /// </summary>
        public IStatementTransaction WithCustomGroupNumber(string groupNumber)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo.WithCustomGroupNumber(groupNumber),
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );

        }

        /// <summary>
        /// Forwards the piece number to AccountingInfo.WithPieceNumber. Null or empty strings pass
        /// through, since no check happens at this level.
        /// </summary>
        public IStatementTransaction WithPieceNumber(string pieceNumber)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo.WithPieceNumber(pieceNumber),
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );

        }

        /// <summary>
        /// Goes through AccountingInfo.WithCustomPieceNumber. Like the other accounting setters, it
        /// shares every non-accounting value with the receiver, including Details.
        /// </summary>
        public IStatementTransaction WithCustomPieceNumber(string pieceNumber)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo.WithCustomPieceNumber(pieceNumber),
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );

        }

        /// <summary>
        /// Sets the VAT code, VAT rate and analytic code together in one AccountingInfo call.
        /// vatRate is nullable and is forwarded as it is. Passing null sends null on, and whether
        /// that clears a stored rate is up to AccountingInfo.WithCodes.
        /// </summary>
        public IStatementTransaction WithCodes(string vatCode, decimal? vatRate, string analyticCode)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo.WithCodes(vatCode, vatRate, analyticCode),
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );

        }

        /// <summary>
        /// Sends the same three values as WithCodes to the custom variant. All three must be
        /// supplied on every call, even when only one is meant to change.
        /// </summary>
        public IStatementTransaction WithCustomCodes(string vatCode, decimal? vatRate, string analyticCode)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo.WithCustomCodes(vatCode, vatRate, analyticCode),
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );

        }

        /// <summary>
        /// Hands the label to AccountingInfo.WithCustomAccountingLabel. The synthesized label has
        /// its own method below, so the two labels are set through separate calls.
        /// </summary>
        public IStatementTransaction WithCustomAccountingLabel(string accountingLabel)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo.WithCustomAccountingLabel(accountingLabel),
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );

        }

        /// <summary>
        /// Takes a label the caller has already composed; this method builds nothing itself and
        /// only forwards the string.
        /// </summary>
        public IStatementTransaction WithSynthesizedAccountingLabel(string accountingLabel)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo.WithSynthesizedAccountingLabel(accountingLabel),
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );

        }

        /// <summary>
        /// Forwards the AccountingTextType enum value. Nothing here ties it to either label, so the
        /// type and the labels can be set in any order.
        /// </summary>
        public IStatementTransaction WithAccountingTextType(AccountingTextType accountingTextType)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo.WithAccountingTextType(accountingTextType),
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );
        }

        /// <summary>
        /// The period is a plain string forwarded unparsed, so whatever format the caller supplies
        /// reaches AccountingInfo.
        /// </summary>
        public IStatementTransaction WithAccountingPeriod(string accountingPeriod)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo.WithAccountingPeriod(accountingPeriod),
                this.TemplateIdentification,
                this.Details,
                this.Validation
            );
        }

        /// <summary>
        /// TemplateIdentification is stored on the transaction itself rather than in
        /// AccountingInfo. This method therefore passes AccountingInfo on unchanged and replaces
        /// only the template id, while the details keep their own template ids.
        /// </summary>
        public IStatementTransaction WithTemplate(string templateIdentification)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo,
                templateIdentification,
                this.Details,
                this.Validation
            );
        }

        /// <summary>
        /// Swaps in the given sequence as it is, null included. Nothing here recomputes TotalAmount
        /// or other values from the new details, so keeping them consistent is up to the caller.
        /// </summary>
        public IStatementTransaction WithDetails(IEnumerable<IStatementTransactionDetail> details)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                details,
                this.Validation
            );
        }

        /// <summary>
        /// Attaches a validation report by reference. The report is not rebuilt from the current
        /// values, and later With calls carry the same report forward unchanged even as other
        /// values change.
        /// </summary>
        public IStatementTransaction WithValidation(IValidationReport validation)
        {
            return new StatementTransaction
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.Iban,
                this.BvrNumber,
                this.QrIban,
                this.IsCredit,
                this.ReversalIndicator,
                this.TransactionCodes,
                this.BookingDate,
                this.ValueDate,
                this.TotalAmount,
                this.TotalCharges,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                this.Details,
                validation
            );
        }

        /// <summary>
        /// Set only by the constructor. No With method replaces it, so every instance derived from
        /// this one keeps the same identification.
        /// </summary>
        public string Identification { get; }

        public TransactionStatus Status { get; }

        public TransactionType Type { get; }

        public string MatchingRule { get; }

        public string Iban { get; }

        public string BvrNumber { get; }

        public string QrIban { get; }

        /// <summary>
        /// Fixed at construction. WithAmount neither reads nor changes it, so the amount and this
        /// flag are kept separately.
        /// </summary>
        public bool IsCredit { get; }

        /// <summary>
        /// Nullable, so a transaction can carry no reversal value at all. Like TransactionCodes,
        /// BookingDate, ValueDate and AdditionalInformation, it has no With method here.
        /// </summary>
        public bool? ReversalIndicator { get; }

        public IBankTransactionCodes TransactionCodes { get; }

        public DateTime? BookingDate { get; }

        public DateTime? ValueDate { get; }

        /// <summary>
        /// May be null. WithAmount handles that case through ?., and it always replaces this
        /// property with a non-null AmountInfo.
        /// </summary>
        public IAmountInfo TotalAmount { get; }

        public IAmountInfo TotalCharges { get; }

        public string AdditionalInformation { get; }

        /// <summary>
        /// Every accounting With method reads through this property, so it must be set before any
        /// of them is called.
        /// </summary>
        public IAccountingInfo AccountingInfo { get; }

        public string TemplateIdentification { get; }

        /// <summary>
        /// Shared by reference by all instances produced from this one by With methods other than
        /// WithDetails.
        /// </summary>
        public IEnumerable<IStatementTransactionDetail> Details { get; }

        public IValidationReport Validation { get; }
    }
}
