/*
 * Declares how one payment of the DomesticForeignCurrency kind in PaymentType is built as an
 * IAtomicPayment.
 */
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Payment.Factories
{
    public interface IDomesticForeignCurrencyPaymentFactory
    {
        /// <summary>
        /// The parameters match IInternationalPaymentFactory exactly: an IParty creditor, a
        /// currency and a charge bearer, which IDomesticPaymentFactory lacks. Amount and execution
        /// date may be null.
        /// </summary>
        IAtomicPayment Create(string identification,
                          string customIdentification,
                          Guid ibanAccountId,
                          bool isSalary,

                          IParty creditor,

                          decimal? amount,
                          string currency,
                          string chargeBearer,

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
