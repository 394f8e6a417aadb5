/*
 * Domain event listing the paymentIds string pairs added to an order, together with the order id.
 * The base fields go to DomainEvent as "OrderPaymentsAdded".
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class OrderPaymentsAdded : DomainEvent, IOrderPaymentsAdded
    {
        public const int SupportedVersion = 1;

        public OrderPaymentsAdded(Guid id, DateTime creationDate, int version, Guid orderId, Tuple<string, string>[] paymentIds)
           : base(id, "OrderPaymentsAdded", creationDate, version)
        {
            this.OrderId = orderId;
            // The array is kept by reference, not copied.
            this.PaymentIds = paymentIds;
        }

        public Guid OrderId { get;  }

        public Tuple<string, string>[] PaymentIds { get; }
    }
}
