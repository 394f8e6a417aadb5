/*
 * Counterpart of OrderPaymentsAdded with the same order id and paymentIds payload, told apart only
 * by the name "OrderPaymentsRemoved" passed to DomainEvent.
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class OrderPaymentsRemoved : DomainEvent, IOrderPaymentsRemoved
    {
        public const int SupportedVersion = 1;

        public OrderPaymentsRemoved(Guid id, DateTime creationDate, int version, Guid orderId, Tuple<string, string>[] paymentIds)
         : base(id, "OrderPaymentsRemoved", creationDate, version)
        {
            this.OrderId = orderId;
            // No check is made here for null, empty or duplicate pairs; the array is stored as
            // passed.
            this.PaymentIds = paymentIds;
        }

        public Guid OrderId { get;  }

        public Tuple<string, string>[] PaymentIds { get; }
    }
}
