/*
 * Domain event recording transmission of payments as an array of IPaymentTransmissionInfo, with no
 * separate order id, passed to DomainEvent under the name "PaymentsTransmitted".
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Payment;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class PaymentsTransmitted : DomainEvent, IPaymentsTransmitted
    {
        public const int SupportedVersion = 1;

        public PaymentsTransmitted(Guid id, DateTime creationDate, int version, IPaymentTransmissionInfo[] payments)
            : base(id, "PaymentsTransmitted", creationDate, version)
        {
            this.Payments = payments;
        }

        public IPaymentTransmissionInfo[] Payments { get; }
    }    
}
