/*
 * Builds an IPaymentTransmissionInfo from the eight shared payment info fields plus an optional
 * transmission status, forwarding all nine in order. PaymentTransmissionInfo then passes the first
 * eight on to the PaymentInfo base constructor.
 */
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using System;

namespace Quanotra.Banking.Model.Implementation.Payment.Factories
{
    internal class PaymentTransmissionInfoFactory : Factory<IPaymentTransmissionInfo, PaymentTransmissionInfo>, IPaymentTransmissionInfoFactory
    {
        public IPaymentTransmissionInfo Create(string paymentId, string customIdentification, DateTime? requestedExecutionDate, string iban, string ibanTitle, string communication, string accountingAccount, bool? ibanReconciliationEnabled, TransmissionStatus? transmissionStatus)
        {
            return new PaymentTransmissionInfo(paymentId, customIdentification, requestedExecutionDate, iban, ibanTitle, communication, accountingAccount, ibanReconciliationEnabled, transmissionStatus);
        }
    }
}
