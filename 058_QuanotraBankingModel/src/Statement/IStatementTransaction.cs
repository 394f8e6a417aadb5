/*
 * One statement transaction: identification, status, type, matching rule, IBAN, BVR and QR IBAN
 * references, credit and reversal flags, bank codes, booking and value dates, total amount and
 * charges, accounting data, template, details and validation. Each With method returns an
 * IStatementTransaction, so calls can be chained.
 */
using Quanotra.Banking.Model.Validation;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Statement
{
    public interface IStatementTransaction
    {
        IStatementTransaction WithStatus(TransactionStatus status);

        IStatementTransaction WithType(TransactionType type);

        IStatementTransaction WithMatchingRule(string matchingRule);

        IStatementTransaction WithIban(string iban);

        IStatementTransaction WithBvrNumber(string bvrNumber);

        /// <summary>
        /// Original amount and currency default to null, so WithAmount(12.50m, "CHF") passes null
        /// for both.
        /// </summary>
        IStatementTransaction WithAmount(decimal amount, string currency, decimal? originalAmount = default(decimal?),
            string originalCurrency = null);

        /// <summary>
        /// Charges take only an amount and a currency, with no original pair.
        /// </summary>
        IStatementTransaction WithCharges(decimal amount, string currency);

        /// <summary>
        /// From here through WithAccountingPeriod, the methods match the With methods of
        /// IAccountingInfo by name and parameters, and AccountingInfo exposes that data.
        /// </summary>
        IStatementTransaction WithManagement(TransactionManagement management);

        IStatementTransaction WithCustomManagement(CustomTransactionManagement customManagement);

        IStatementTransaction WithAccountingNumbers(string transitAccount, string assetsAccount);

        IStatementTransaction WithCustomAccountingNumbers(string transitAccount, string assetsAccount);

        IStatementTransaction WithGroupNumber(string groupNumber);

        IStatementTransaction WithCustomGroupNumber(string groupNumber);

        IStatementTransaction WithPieceNumber(string pieceNumber);

        IStatementTransaction WithCustomPieceNumber(string pieceNumber);

        IStatementTransaction WithCodes(string vatCode, decimal? vatRate, string analyticCode);

        IStatementTransaction WithCustomCodes(string vatCode, decimal? vatRate, string analyticCode);

        IStatementTransaction WithCustomAccountingLabel(string accountingLabel);

        IStatementTransaction WithSynthesizedAccountingLabel(string accountingLabel);

        IStatementTransaction WithAccountingTextType(AccountingTextType accountingTextType);

        IStatementTransaction WithAccountingPeriod(string accountingPeriod);

        IStatementTransaction WithTemplate(string templateIdentification);

        IStatementTransaction WithDetails(IEnumerable<IStatementTransactionDetail> details);

        IStatementTransaction WithValidation(IValidationReport validation);

        string Identification { get; }

        TransactionStatus Status { get; }

        TransactionType Type { get; }

        string MatchingRule { get; }

        string Iban { get; }

        string BvrNumber { get; }

        /// <summary>
        /// QrIban has no With method, while Iban and BvrNumber have one each.
        /// </summary>
        string QrIban { get; }

        /// <summary>
        /// IsCredit has no With method, unlike Status and Type.
        /// </summary>
        bool IsCredit { get; }

        bool? ReversalIndicator { get; }

        IBankTransactionCodes TransactionCodes { get; }

        DateTime? BookingDate { get; }

        DateTime? ValueDate { get; }

        IAmountInfo TotalAmount { get; }

        IAmountInfo TotalCharges { get; }

        string AdditionalInformation { get; }

        IAccountingInfo AccountingInfo { get; }

        string TemplateIdentification { get; }

        IEnumerable<IStatementTransactionDetail> Details { get; }

        IValidationReport Validation { get; }
    }
}
