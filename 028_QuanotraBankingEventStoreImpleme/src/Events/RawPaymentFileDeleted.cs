/*
 * Domain event marking the raw payment file of an order as deleted. Beyond the base fields given
 * to DomainEvent as "RawPaymentFileDeleted", it carries only the order id.
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class RawPaymentFileDeleted : DomainEvent, IRawPaymentFileDeleted
    {
        public const int SupportedVersion = 1;

        public RawPaymentFileDeleted(Guid id, DateTime creationDate, int version, Guid orderId)
             : base(id, "RawPaymentFileDeleted", creationDate, version)
        {
            this.OrderId = orderId;
        }

        public Guid OrderId { get;  }
    }
}
