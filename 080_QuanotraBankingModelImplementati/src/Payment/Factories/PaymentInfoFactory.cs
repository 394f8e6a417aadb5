/*
 * Builds an IPaymentInfo by passing its eight arguments in the same order to PaymentInfo. The
 * execution and transmission factories build the subclasses from the same leading arguments.
 */
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using System;

namespace Quanotra.Banking.Model.Implementation.Payment.Factories
{
    internal class PaymentInfoFactory : Factory<IPaymentInfo, PaymentInfo>, IPaymentInfoFactory
    {
        public IPaymentInfo Create(string paymentId, string customIdentification, DateTime? requestedExecutionDate, string iban, string ibanTitle, string communication, string accountingAccount, bool? ibanReconciliationEnabled)
        {
            return new PaymentInfo(paymentId, customIdentification, requestedExecutionDate, iban, ibanTitle, communication, accountingAccount, ibanReconciliationEnabled);
        }
    }
}
