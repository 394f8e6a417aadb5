/*
 * Domain event for deleting a payment file definition. Beyond the base fields given to DomainEvent
 * as "PaymentFileDefinitionDeleted", it carries one Guid, exposed as OrderId.
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class PaymentFileDefinitionDeleted : DomainEvent, IPaymentFileDefinitionDeleted
    {
        public const int SupportedVersion = 1;

        public PaymentFileDefinitionDeleted(Guid id, DateTime creationDate, int version, Guid orderId)
             : base(id, "PaymentFileDefinitionDeleted", creationDate, version)
        {
            this.OrderId = orderId;
        }

        public Guid OrderId { get;  }
    }
}
