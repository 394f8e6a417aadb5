/*
 * Domain event carrying an order id, the paymentIds string pairs and a date. The name
 * "OrderUntransmitted" given to DomainEvent distinguishes it from the transmitted events, which
 * have the same shape.
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class OrderUntransmitted : DomainEvent, IOrderUntransmitted
    {
        public const int SupportedVersion = 1;

        public OrderUntransmitted(Guid id, DateTime creationDate, int version, Guid orderId, Tuple<string, string>[] paymentIds, DateTime date)
            : base(id, "OrderUntransmitted", creationDate, version)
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
