/*
 * Domain event carrying the full new byte content of a raw payment file. It has the same order id
 * and content payload as RawPaymentFileCreated, under the DomainEvent name
 * "RawPaymentFileUpdated".
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class RawPaymentFileUpdated : DomainEvent, IRawPaymentFileUpdated
    {
        public const int SupportedVersion = 1;

        public RawPaymentFileUpdated(Guid id, DateTime creationDate, int version, Guid orderId, byte[] content)
             : base(id, "RawPaymentFileUpdated", creationDate, version)
        {
            this.OrderId = orderId;
            this.Content = content;
        }

        public Guid OrderId { get; }

        public byte[] Content { get; }
    }
}
