/*
 * Declares how one payment of the BankIs kind in PaymentType is built and returned as an
 * IAtomicPayment.
 */
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Payment.Factories
{
    public interface IBankIsPaymentFactory
    {
        /// <summary>
        /// The creditor comes as a full IParty, together with a currency, a creditor reference and
        /// a communication, and there is no charge bearer. Amount and execution date may be null,
        /// and dynamicFields maps names to extra field values.
        /// </summary>
        IAtomicPayment Create(string identification,
                          string customIdentification,
                          Guid ibanAccountId,
                          bool isSalary,

                          IParty creditor,

                          decimal? amount,
                          string currency,

                          DateTime? requestedExecutionDate,

                          string creditorReference,
                          string communication,
                          string reason,
                          string accountingText,
                          string additionalPayload,

                          string accountingAccount,
                          string customAccountingAccount,
                          Dictionary<string, IDynamicField> dynamicFields);
    }
}
