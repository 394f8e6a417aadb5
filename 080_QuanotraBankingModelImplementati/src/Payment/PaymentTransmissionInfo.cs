/*
 * Extends PaymentInfo with an optional transmission status. The constructor forwards the eight
 * shared fields to the base and sets only the status, which stays null when none is supplied.
 */
using Quanotra.Banking.Model.Payment;
using System;

namespace Quanotra.Banking.Model.Implementation.Payment
{
    internal sealed class PaymentTransmissionInfo : PaymentInfo, IPaymentTransmissionInfo
    {
        public PaymentTransmissionInfo(string paymentId, string customIdentification, DateTime? requestedExecutionDate, string iban, string ibanTitle, string communication, string accountingAccount, bool? ibanReconciliationEnabled, TransmissionStatus? transmissionStatus)
            : base(paymentId, customIdentification, requestedExecutionDate, iban, ibanTitle, communication, accountingAccount, ibanReconciliationEnabled)
        {
            this.TransmissionStatus = transmissionStatus;
        }

        public TransmissionStatus? TransmissionStatus { get; }
    }
}
