/*
 * Domain event for an order transmitted manually, carrying the order id, the paymentIds string
 * pairs and a date. Its shape matches OrderAutomaticallyTransmitted, so the name
 * "OrderManuallyTransmitted" given to DomainEvent is what separates them.
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class OrderManuallyTransmitted : DomainEvent, IOrderManuallyTransmitted
    {
        public const int SupportedVersion = 1;

        public OrderManuallyTransmitted(Guid id, DateTime creationDate, int version, Guid orderId, Tuple<string, string>[] paymentIds, DateTime date)
             : base(id, "OrderManuallyTransmitted", creationDate, version)
        {
            this.OrderId = orderId;
            this.PaymentIds = paymentIds;
            this.Date = date;
        }

        public Guid OrderId { get;  }

        public Tuple<string, string>[] PaymentIds { get; }

        public DateTime Date { get; }
    }
}
