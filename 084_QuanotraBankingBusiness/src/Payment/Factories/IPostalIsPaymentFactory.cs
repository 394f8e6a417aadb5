/*
 * Declares how one payment of the PostalIs kind in PaymentType is built as an IAtomicPayment.
 */
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Payment.Factories
{
    public interface IPostalIsPaymentFactory
    {
        /// <summary>
        /// The creditor is a name, an IAddress and a creditorPostalAccount instead of an IParty.
        /// Currency, creditor reference and communication are passed, there is no charge bearer,
        /// and amount and execution date may be null.
        /// </summary>
        IAtomicPayment Create(string identification,
                          string customIdentification,
                          Guid ibanAccountId,
                          bool isSalary,

                          string creditorName,
                          IAddress creditorAddress,
                          string creditorPostalAccount,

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
