/*
 * Domain event recording a batch of new payments as an array of IAtomicPayment, passed with the
 * base fields to DomainEvent under the name "PaymentsCreated".
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Payment;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class PaymentsCreated : DomainEvent, IPaymentsCreated
    {
        public const int SupportedVersion = 1;

        public PaymentsCreated(Guid id, DateTime creationDate, int version, IAtomicPayment[] payments)
             : base(id, "PaymentsCreated", creationDate, version)
        {
            this.Payments = payments;
        }

        public IAtomicPayment[] Payments { get; }
    }
}
