/*
 * Declares a factory for IStatementTransaction that also inherits
 * IJsonSerializable<IStatementTransaction>.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Statement.Factories;

public interface IStatementTransactionFactory : IJsonSerializable<IStatementTransaction>
{
    /// <summary>
    /// Takes the booking-level fields, totals for amount and charges, and a sequence of
    /// IStatementTransactionDetail items, such as those IStatementTransactionDetailFactory creates.
    /// One transaction can therefore group several details. The reversal flag and both dates are
    /// nullable.
    /// </summary>
    IStatementTransaction Create(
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
        IEnumerable<IStatementTransactionDetail> details
    );
}
