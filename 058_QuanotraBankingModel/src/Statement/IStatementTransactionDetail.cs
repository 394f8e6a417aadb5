/*
 * Describes one detail line of a statement transaction through read-only properties and a set of
 * With methods. Each With method returns an IStatementTransactionDetail, so calls can be chained.
 * The With methods cover status, type, matching rule, references, amounts, accounting data,
 * template and validation. Identification, credit flag, transaction codes, counterparty, QR-IBAN,
 * remittance data and additional information have getters only.
 */
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Model.Statement;

public interface IStatementTransactionDetail
{
    IStatementTransactionDetail WithStatus(TransactionStatus status);
    IStatementTransactionDetail WithType(TransactionType type);
    IStatementTransactionDetail WithMatchingRule(string matchingRule);
    IStatementTransactionDetail WithBvrNumber(string bvrNumber);
    /// <summary>
    /// Takes the amount as separate values rather than a ready IAmountInfo. It uses the same
    /// parameters and null defaults as IAmountInfoFactory.Create.
    /// </summary>
    IStatementTransactionDetail WithAmount(
        decimal amount,
        string currency,
        decimal? originalAmount = null,
        string originalCurrency = null
    );
    /// <summary>
    /// Unlike WithAmount, charges take no original amount or currency.
    /// </summary>
    IStatementTransactionDetail WithCharges(decimal amount, string currency);
    IStatementTransactionDetail WithManagement(TransactionManagement management);
    IStatementTransactionDetail WithCustomManagement(
        CustomTransactionManagement customManagement
    );
    /// <summary>
    /// The accounting setters come in standard and Custom pairs that mirror the paired parameters
    /// of IAccountingInfoFactory.Create. None of them has its own getter; AccountingInfo is the
    /// only accounting-related property.
    /// </summary>
    IStatementTransactionDetail WithAccountingNumbers(
        string transitAccount,
        string assetsAccount
    );
    IStatementTransactionDetail WithCustomAccountingNumbers(
        string transitAccount,
        string assetsAccount
    );
    IStatementTransactionDetail WithGroupNumber(string groupNumber);
    IStatementTransactionDetail WithCustomGroupNumber(string groupNumber);
    IStatementTransactionDetail WithPieceNumber(string pieceNumber);
    IStatementTransactionDetail WithCustomPieceNumber(string pieceNumber);
    /// <summary>
    /// VAT code, VAT rate and analytic code are set together, and the rate may be null.
    /// </summary>
    IStatementTransactionDetail WithCodes(
        string vatCode,
        decimal? vatRate,
        string analyticCode
    );
    IStatementTransactionDetail WithCustomCodes(
        string vatCode,
        decimal? vatRate,
        string analyticCode
    );
    /// <summary>
    /// Only the custom and synthesized labels have setters, just as the factory takes only these
    /// two labels.
    /// </summary>
    IStatementTransactionDetail WithCustomAccountingLabel(string accountingLabel);
    IStatementTransactionDetail WithSynthesizedAccountingLabel(string accountingLabel);
    IStatementTransactionDetail WithAccountingTextType(AccountingTextType accountingTextType);
    IStatementTransactionDetail WithAccountingPeriod(string accountingPeriod);
    IStatementTransactionDetail WithTemplate(string templateIdentification);
    /// <summary>
    /// Takes the same IValidationReport type that the Validation property returns.
    /// </summary>
    IStatementTransactionDetail WithValidation(IValidationReport validation);

    string Identification { get; }
    TransactionStatus Status { get; }
    TransactionType Type { get; }
    string MatchingRule { get; }
    bool IsCredit { get; }
    IBankTransactionCodes TransactionCodes { get; }
    IParty CounterParty { get; }
    IAmountInfo Amount { get; }
    IAmountInfo Charges { get; }
    string BvrNumber { get; }
    string QrIban { get; }
    IRemittanceInformation RemittanceInformation { get; }
    string AdditionalInformation { get; }
    IAccountingInfo AccountingInfo { get; }
    string TemplateIdentification { get; }
    IValidationReport Validation { get; }
}
