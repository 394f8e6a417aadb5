/*
 * Declares how one payment of the DomesticQrIban kind in PaymentType is built as an
 * IAtomicPayment.
 */
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Payment.Factories
{
    public interface IDomesticQrIbanPaymentFactory
    {
        /// <summary>
        /// Same list as IDomesticPaymentFactory, except that the reference parameter is named
        /// isrReferenceNumber instead of creditorReference. The creditor is a full IParty, and
        /// amount and execution date may be null.
        /// </summary>
        IAtomicPayment Create(string identification,
                          string customIdentification,
                          Guid ibanAccountId,
                          bool isSalary,

                          IParty creditor,

                          decimal? amount,
                          string currency,

                          DateTime? requestedExecutionDate,

                          string isrReferenceNumber,
                          string communication,
                          string reason,
                          string accountingText,
                          string additionalPayload,

                          string accountingAccount,
                          string customAccountingAccount,
                          Dictionary<string, IDynamicField> dynamicFields);
    }
}
