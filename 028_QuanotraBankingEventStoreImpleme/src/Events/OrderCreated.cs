/*
 * Domain event for a new order. The whole order description travels as one IOrderInfo object with
 * no separate order id, and the base fields go to DomainEvent as "OrderCreated".
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Payment;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class OrderCreated : DomainEvent, IOrderCreated
    {
        public const int SupportedVersion = 1;

        public OrderCreated(Guid id, DateTime creationDate, int version, IOrderInfo info)
             : base(id, "OrderCreated", creationDate, version)
        {
            this.Info = info;
        }

        public IOrderInfo Info { get; }
    }
}
