/*
 * Holds one detail line of a statement transaction, with its counterparty, remittance information,
 * amount and charges. It is an immutable value built the same way as StatementTransaction:
 * get-only properties are filled once by the constructor, and With methods return a new
 * StatementTransactionDetail that differs in a single value. Accounting changes are forwarded to
 * the detail's own IAccountingInfo, which is separate from the parent transaction's, so this class
 * never carries a change from one level to the other. A detail holds no reference back to its
 * transaction and has no Iban or nested details.
 */
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Model.Implementation.Statement
{
    /// <summary>
    /// Reachable outside the assembly only as IStatementTransactionDetail. Code that rewrites
    /// details must rebuild the parent's sequence and call StatementTransaction.WithDetails,
    /// because the parent keeps the sequence it was given.
    /// </summary>
    internal class StatementTransactionDetail : IStatementTransactionDetail
    {
        /// <summary>
        /// Stores every argument unchecked. The parameter order differs from
        /// StatementTransaction's: bvrNumber and qrIban come after amount and charges, and
        /// counterParty sits between transactionCodes and amount. Code that copies arguments
        /// between the two constructors must be reordered by hand. Amount and charges are both
        /// IAmountInfo, and bvrNumber and qrIban are adjacent strings, so a swap between them still
        /// compiles.
        /// </summary>
        public StatementTransactionDetail
        (
            string identification,
            TransactionStatus status,
            TransactionType type,
            string matchingRule,
            bool isCredit,
            IBankTransactionCodes transactionCodes,
            IParty counterParty,
            IAmountInfo amount,
            IAmountInfo charges,
            string bvrNumber,
            string qrIban,
            IRemittanceInformation remittanceInformation,
            string additionalInformation,
            IAccountingInfo accountingInfo,
            string templateIdentification,
            IValidationReport validation
        )
        {
            this.Identification = identification;
            this.Status = status;
            this.Type = type;
            this.MatchingRule = matchingRule;
            this.IsCredit = isCredit;
            this.TransactionCodes = transactionCodes;
            this.CounterParty = counterParty;
            this.Amount = amount;
            this.Charges = charges;
            this.BvrNumber = bvrNumber;
            this.QrIban = qrIban;
            this.RemittanceInformation = remittanceInformation;
            this.AdditionalInformation = additionalInformation;
            this.AccountingInfo = accountingInfo;
            this.TemplateIdentification = templateIdentification;
            this.Validation = validation;
        }

        /// <summary>
        /// Changes only this detail's Status. The parent transaction's Status and those of sibling
        /// details are untouched, and no rule here links them.
        /// </summary>
        public IStatementTransactionDetail WithStatus(TransactionStatus status)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                this.Validation
            );
        }

        /// <summary>
        /// Replaces Type on this detail alone. The enum value is copied as passed, with no check
        /// against IsCredit or TransactionCodes.
        /// </summary>
        public IStatementTransactionDetail WithType(TransactionType type)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                this.Validation
            );
        }

        /// <summary>
        /// Records the matching rule string for this detail only, null included; the earlier value
        /// is dropped on the copy.
        /// </summary>
        public IStatementTransactionDetail WithMatchingRule(string matchingRule)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                matchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                this.Validation
            );
        }

        /// <summary>
        /// Replaces BvrNumber only. QrIban has no With method in this class and stays as
        /// constructed.
        /// </summary>
        public IStatementTransactionDetail WithBvrNumber(string bvrNumber)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                bvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                this.Validation
            );
        }

        /// <summary>
        /// Builds the detail's new Amount with the same fallback rule as the transaction's
        /// WithAmount. A null originalAmount keeps Amount?.OriginalAmount, and a null result from
        /// originalCurrency.EnsureNull() keeps Amount?.OriginalCurrency. Example: Amount is 50 with
        /// an original of 45; WithAmount(40, "EUR") gives 40 EUR and keeps the original 45 and its
        /// currency. The parent's TotalAmount is not recalculated from this.
        /// </summary>
        public IStatementTransactionDetail WithAmount(decimal amount, string currency, decimal? originalAmount = null, string originalCurrency = default(string))
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                new AmountInfo(amount, currency, originalAmount ?? this.Amount?.OriginalAmount, originalCurrency.EnsureNull() ?? this.Amount?.OriginalCurrency),
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                this.Validation
            );
        }

        /// <summary>
        /// Builds Charges from amount and currency only, so original values on the previous charges
        /// are dropped. The detail's Amount is not adjusted to include or exclude the charges.
        /// </summary>
        public IStatementTransactionDetail WithCharges(decimal amount, string currency)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                new AmountInfo(amount, currency),
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                this.Validation
            );
        }

        /// <summary>
        /// Calls the detail's own AccountingInfo.WithManagement. That AccountingInfo must be
        /// non-null, because it is dereferenced directly and a null one throws
        /// NullReferenceException.
        /// </summary>
        public IStatementTransactionDetail WithManagement(TransactionManagement management)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo.WithManagement(management),
                this.TemplateIdentification,
                this.Validation
            );

        }

        /// <summary>
        /// Sends the CustomTransactionManagement value to the detail's AccountingInfo. The parent
        /// transaction's management value is neither read nor changed.
        /// </summary>
        public IStatementTransactionDetail WithCustomManagement(CustomTransactionManagement customManagement)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo.WithCustomManagement(customManagement),
                this.TemplateIdentification,
                this.Validation
            );

        }

        /// <summary>
        /// Forwards the transit account first and the assets account second, both strings, to the
        /// detail's AccountingInfo. A detail can therefore carry account numbers that differ from
        /// its parent's.
        /// </summary>
        public IStatementTransactionDetail WithAccountingNumbers(string transitAccount, string assetsAccount)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo.WithAccountingNumbers(transitAccount, assetsAccount),
                this.TemplateIdentification,
                this.Validation
            );

        }

        /// <summary>
        /// Custom variant of the previous method. The method name, not the parameter names, picks
        /// the custom target on AccountingInfo.
        /// </summary>
        public IStatementTransactionDetail WithCustomAccountingNumbers(string transitAccount, string assetsAccount)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo.WithCustomAccountingNumbers(transitAccount, assetsAccount),
                this.TemplateIdentification,
                this.Validation
            );
        }

        /// <summary>
        /// Sets the group number on this detail's accounting data only. Applying one group number
        /// to every detail takes one call per detail, because nothing here propagates it.
        /// </summary>
        public IStatementTransactionDetail WithGroupNumber(string groupNumber)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo.WithGroupNumber(groupNumber),
                this.TemplateIdentification,
                this.Validation
            );
        }

        /// <summary>
        /// Forwards to WithCustomGroupNumber on AccountingInfo; that method, not this class,
        /// decides what null or empty input does to the stored value.
        /// </summary>
        public IStatementTransactionDetail WithCustomGroupNumber(string groupNumber)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo.WithCustomGroupNumber(groupNumber),
                this.TemplateIdentification,
                this.Validation
            );

        }

        /// <summary>
        /// Forwards the piece number unchanged. CounterParty, RemittanceInformation and all other
        /// non-accounting values are shared with the receiver.
        /// </summary>
        public IStatementTransactionDetail WithPieceNumber(string pieceNumber)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo.WithPieceNumber(pieceNumber),
                this.TemplateIdentification,
                this.Validation
            );

        }

        /// <summary>
        /// Custom piece-number counterpart. The detail held in a parent's Details is not replaced
        /// by this call; the caller must put the returned instance there.
        /// </summary>
        public IStatementTransactionDetail WithCustomPieceNumber(string pieceNumber)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo.WithCustomPieceNumber(pieceNumber),
                this.TemplateIdentification,
                this.Validation
            );

        }

        /// <summary>
        /// Sends the VAT code, the nullable VAT rate and the analytic code over together. A rate
        /// such as 7.7m is forwarded as given, with no range or scale check here.
        /// </summary>
        public IStatementTransactionDetail WithCodes(string vatCode, decimal? vatRate, string analyticCode)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo.WithCodes(vatCode, vatRate, analyticCode),
                this.TemplateIdentification,
                this.Validation
            );

        }

        /// <summary>
        /// Custom counterpart of WithCodes. The three values are positional, and vatCode and
        /// analyticCode are both strings, so their order matters.
        /// </summary>
        public IStatementTransactionDetail WithCustomCodes(string vatCode, decimal? vatRate, string analyticCode)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo.WithCustomCodes(vatCode, vatRate, analyticCode),
                this.TemplateIdentification,
                this.Validation
            );

        }

        /// <summary>
        /// Passes a caller-chosen label to the detail's AccountingInfo. The synthesized label is
        /// set separately, through WithSynthesizedAccountingLabel below.
        /// </summary>
        public IStatementTransactionDetail WithCustomAccountingLabel(string accountingLabel)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo.WithCustomAccountingLabel(accountingLabel),
                this.TemplateIdentification,
                this.Validation
            );

        }

        /// <summary>
        /// Forwards an already built label; nothing in this class derives it from CounterParty or
        /// RemittanceInformation.
        /// </summary>
        public IStatementTransactionDetail WithSynthesizedAccountingLabel(string accountingLabel)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo.WithSynthesizedAccountingLabel(accountingLabel),
                this.TemplateIdentification,
                this.Validation
            );

        }

        /// <summary>
        /// Forwards the enum value to AccountingInfo; this class neither reads nor changes the
        /// labels.
        /// </summary>
        public IStatementTransactionDetail WithAccountingTextType(AccountingTextType accountingTextType)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo.WithAccountingTextType(accountingTextType),
                this.TemplateIdentification,
                this.Validation
            );
        }

        /// <summary>
        /// Forwards the period string without parsing. It can differ from the parent transaction's
        /// period, since each level has its own AccountingInfo.
        /// </summary>
        public IStatementTransactionDetail WithAccountingPeriod(string accountingPeriod)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo.WithAccountingPeriod(accountingPeriod),
                this.TemplateIdentification,
                this.Validation
            );
        }

        /// <summary>
        /// The template id is stored on the detail outside AccountingInfo, which is passed along
        /// unchanged.
        /// </summary>
        public IStatementTransactionDetail WithTemplate(string templateIdentification)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo,
                templateIdentification,
                this.Validation
            );
        }

        /// <summary>
        /// Attaches a report to this detail alone. The parent keeps its own Validation, so reports
        /// on the two levels are set separately.
        /// </summary>
        public IStatementTransactionDetail WithValidation(IValidationReport validation)
        {
            return new StatementTransactionDetail
            (
                this.Identification,
                this.Status,
                this.Type,
                this.MatchingRule,
                this.IsCredit,
                this.TransactionCodes,
                this.CounterParty,
                this.Amount,
                this.Charges,
                this.BvrNumber,
                this.QrIban,
                this.RemittanceInformation,
                this.AdditionalInformation,
                this.AccountingInfo,
                this.TemplateIdentification,
                validation
            );
        }

        /// <summary>
        /// No With method replaces it, so derived details keep the same identification.
        /// </summary>
        public string Identification { get; }

        public TransactionStatus Status { get; }

        public TransactionType Type { get; }

        public string MatchingRule { get; }

        /// <summary>
        /// Fixed at construction and independent of the parent's IsCredit, which this class never
        /// reads.
        /// </summary>
        public bool IsCredit { get; }

        public IBankTransactionCodes TransactionCodes { get; }

        /// <summary>
        /// Set only by the constructor and passed by reference to every derived detail.
        /// </summary>
        public IParty CounterParty { get; }

        /// <summary>
        /// May be null. WithAmount reads it through ?. and always replaces it with a non-null
        /// AmountInfo.
        /// </summary>
        public IAmountInfo Amount { get; }

        public IAmountInfo Charges { get; }

        public string BvrNumber { get; }

        public string QrIban { get; }

        /// <summary>
        /// Like CounterParty, QrIban, TransactionCodes and AdditionalInformation, it has no With
        /// method and is the same in all derived details.
        /// </summary>
        public IRemittanceInformation RemittanceInformation { get; }

        public string AdditionalInformation { get; }

        /// <summary>
        /// The detail's own accounting data, which every accounting With method requires to be
        /// non-null.
        /// </summary>
        public IAccountingInfo AccountingInfo { get; }

        public string TemplateIdentification { get; }

        public IValidationReport Validation { get; }
    }
}
