/*
 * Domain event marking deletion of an order. Beyond the base fields passed to DomainEvent under
 * the name "OrderDeleted", it holds only the order id.
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class OrderDeleted : DomainEvent, IOrderDeleted
    {
        public const int SupportedVersion = 1;

        public OrderDeleted(Guid id, DateTime creationDate, int version, Guid orderId)
             : base(id, "OrderDeleted", creationDate, version)
        {
            this.OrderId = orderId;
        }

        public Guid OrderId { get;  }
    }
}
