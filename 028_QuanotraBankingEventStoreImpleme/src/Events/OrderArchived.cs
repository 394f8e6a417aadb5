/*
 * Domain event for archiving an order. It keeps the order id, the paymentIds string pairs and a
 * date separate from the base creation date; the base fields go to DomainEvent as "OrderArchived".
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class OrderArchived : DomainEvent, IOrderArchived
    {
        public const int SupportedVersion = 1;

        public OrderArchived(Guid id, DateTime creationDate, int version, Guid orderId, Tuple<string, string>[] paymentIds, DateTime date)
             : base(id, "OrderArchived", creationDate, version)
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
