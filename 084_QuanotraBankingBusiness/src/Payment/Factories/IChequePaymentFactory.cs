/*
 * Declares how one payment of the Cheque kind in PaymentType is built and returned as an
 * IAtomicPayment.
 */
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Payment.Factories
{
    public interface IChequePaymentFactory
    {
        /// <summary>
        /// Unlike the IParty-based factories, this one takes the creditor as a bare name plus an
        /// IAddress. A currency and a charge bearer string, such as a ChargeBearers value, are
        /// passed too, and amount and execution date may be null.
        /// </summary>
        IAtomicPayment Create(string identification,
                          string customIdentification,
                          Guid ibanAccountId,
                          bool isSalary,

                          string creditorName,
                          IAddress creditorAddress,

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
