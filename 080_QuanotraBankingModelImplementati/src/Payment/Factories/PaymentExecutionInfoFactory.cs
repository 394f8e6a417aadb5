/*
 * Builds an IPaymentExecutionInfo from the eight fields shared with PaymentInfo plus a booking
 * date and a change type, passing all ten in order to PaymentExecutionInfo, whose constructor
 * forwards the first eight to its base.
 */
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using System;

namespace Quanotra.Banking.Model.Implementation.Payment.Factories
{
    internal class PaymentExecutionInfoFactory : Factory<IPaymentExecutionInfo, PaymentExecutionInfo>, IPaymentExecutionInfoFactory
    {
        public IPaymentExecutionInfo Create(string paymentId, string customIdentification, DateTime? requestedExecutionDate, string iban, string ibanTitle, string communication, string accountingAccount, bool? ibanReconciliationEnabled, DateTime? bookingDate, ExecutionChangeType? changeType)
        {
            return new PaymentExecutionInfo(paymentId, customIdentification, requestedExecutionDate, iban, ibanTitle, communication, accountingAccount, ibanReconciliationEnabled, bookingDate, changeType);
        }
    }
}
