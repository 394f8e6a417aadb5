/*
 * Describes one payment: identity, type, linked IBAN account, salary flag, status, creditor,
 * amount and currency, remittance data, execution date, routing codes, accounting accounts,
 * dynamic fields and a validation report. Each With method takes one value and returns an
 * IAtomicPayment, so edits can be chained.
 */
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Validation;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Payment
{
    public interface IAtomicPayment
    {
        IAtomicPayment WithType(string type);

        IAtomicPayment WithCreditor(IParty creditor);

        IAtomicPayment WithRequestedExecutionDate(DateTime? requestedExecutionDate);

        IAtomicPayment WithIbanAccountId(Guid ibanAccountId);

        IAtomicPayment WithAmount(decimal? amount);

        /// <summary>
        /// Takes only a communication string, whereas RemittanceInformation also holds reference
        /// numbers and an accounting text.
        /// </summary>
        IAtomicPayment WithCommunication(string communication);

        IAtomicPayment WithFields(Dictionary<string, IDynamicField> fields);

        IAtomicPayment WithAccountingAccount(string accountingAccount);

        IAtomicPayment WithCustomAccountingAccount(string accountingAccount);

        /// <summary>
        /// Validation has no parameter in the factory Create, so this method is how a report gets
        /// attached.
        /// </summary>
        IAtomicPayment WithValidation(IValidationReport validation);

        string Identification { get; }

        string CustomIdentification { get; }

        string Type { get; }

        Guid IbanAccountId { get; }

        bool IsSalary { get; }

        /// <summary>
        /// Status has no With method here and is not a factory parameter.
        /// </summary>
        PaymentStatus Status { get; }

        IParty Creditor { get; }

        IRemittanceInformation RemittanceInformation { get; }

        decimal? Amount { get; }

        string Currency { get; }

        DateTime? RequestedExecutionDate { get; }

        string Reason { get; }

        string ChargeBearer { get; }

        string LocalInstrument { get; }

        string ServiceLevel { get; }

        string PaymentMethod { get; }

        string AdditionalPayload { get; }

        string AccountingAccount { get; }

        string CustomAccountingAccount { get; }

        Dictionary<string, IDynamicField> DynamicFields { get; }

        IValidationReport Validation { get; }
    }
}
