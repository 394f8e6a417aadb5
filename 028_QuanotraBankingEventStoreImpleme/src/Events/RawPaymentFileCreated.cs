/*
 * Domain event storing the raw bytes of a payment file for an order, with the base fields handed
 * to DomainEvent as "RawPaymentFileCreated".
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class RawPaymentFileCreated : DomainEvent, IRawPaymentFileCreated
    {
        public const int SupportedVersion = 1;

        public RawPaymentFileCreated(Guid id, DateTime creationDate, int version, Guid orderId, byte[] content)
             : base(id, "RawPaymentFileCreated", creationDate, version)
        {
            this.OrderId = orderId;
            // The byte array is kept by reference, not copied.
            this.Content = content;
        }

        public Guid OrderId { get; }

        public byte[] Content { get; }
    }
}
