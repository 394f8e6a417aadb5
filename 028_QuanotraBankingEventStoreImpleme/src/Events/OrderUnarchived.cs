/*
 * Domain event with the same fields as OrderArchived (order id, paymentIds string pairs, date),
 * identified by the name "OrderUnarchived" passed to DomainEvent.
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class OrderUnarchived : DomainEvent, IOrderUnarchived
    {
        public const int SupportedVersion = 1;

        public OrderUnarchived(Guid id, DateTime creationDate, int version, Guid orderId, Tuple<string, string>[] paymentIds, DateTime date)
         : base(id, "OrderUnarchived", creationDate, version)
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
