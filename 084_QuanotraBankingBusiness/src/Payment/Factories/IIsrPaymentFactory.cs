/*
 * Declares how one payment of the Isr kind in PaymentType is built as an IAtomicPayment.
 */
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Payment.Factories
{
    public interface IIsrPaymentFactory
    {
        /// <summary>
        /// The creditor is a name, an IAddress and an isrNumber, and the reference is
        /// isrReferenceNumber. This is the only factory with no communication parameter. A currency
        /// is given, and amount and execution date may be null.
        /// </summary>
        IAtomicPayment Create(string identification,
                          string customIdentification,
                          Guid ibanAccountId,
                          bool isSalary,

                          string creditorName,
                          IAddress creditorAddress,
                          string isrNumber,

                          decimal? amount,
                          string currency,

                          DateTime? requestedExecutionDate,

                          string isrReferenceNumber,
                          string reason,
                          string accountingText,
                          string additionalPayload,

                          string accountingAccount,
                          string customAccountingAccount,
                          Dictionary<string, IDynamicField> dynamicFields);
    }
}
