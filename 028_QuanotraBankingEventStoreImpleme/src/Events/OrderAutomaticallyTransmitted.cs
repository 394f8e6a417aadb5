/*
 * Domain event for an order transmitted automatically. Its payload matches
 * OrderManuallyTransmitted (order id, paymentIds string pairs, date), and only the event name
 * "OrderAutomaticallyTransmitted" passed to DomainEvent tells the two apart.
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class OrderAutomaticallyTransmitted : DomainEvent, IOrderAutomaticallyTransmitted
    {
        public const int SupportedVersion = 1;

        public OrderAutomaticallyTransmitted(Guid id, DateTime creationDate, int version, Guid orderId, Tuple<string, string>[] paymentIds, DateTime date)
             : base(id, "OrderAutomaticallyTransmitted", creationDate, version)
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
