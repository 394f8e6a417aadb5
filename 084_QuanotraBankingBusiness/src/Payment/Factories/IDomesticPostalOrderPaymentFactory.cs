/*
 * Declares how one payment of the DomesticPostalOrder kind in PaymentType is built as an
 * IAtomicPayment.
 */
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Payment.Factories
{
    public interface IDomesticPostalOrderPaymentFactory
    {
        /// <summary>
        /// The creditor is a name plus an IAddress. There is no currency or charge bearer
        /// parameter, so the caller cannot choose either here, and amount and execution date may be
        /// null.
        /// </summary>
        IAtomicPayment Create(string identification,
                          string customIdentification,
                          Guid ibanAccountId,
                          bool isSalary,

                          string creditorName,
                          IAddress creditorAddress,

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
