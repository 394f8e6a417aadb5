/*
 * Declares how one payment of the Sepa kind in PaymentType is built as an IAtomicPayment.
 */
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Payment.Factories
{
    public interface ISepaPaymentFactory
    {
        /// <summary>
        /// Takes an IParty creditor but neither a currency nor a charge bearer, so the caller
        /// cannot set either here. Amount and execution date may be null.
        /// </summary>
        IAtomicPayment Create(string identification,
                          string customIdentification,
                          Guid ibanAccountId,
                          bool isSalary,

                          IParty creditor,

                          decimal? amount,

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
