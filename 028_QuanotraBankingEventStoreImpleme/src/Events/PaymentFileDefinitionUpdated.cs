/*
 * Domain event with the same payload as PaymentFileDefinitionCreated: a whole
 * IPaymentFileDefinition rather than a list of changed fields, registered with DomainEvent as
 * "PaymentFileDefinitionUpdated".
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Payment;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class PaymentFileDefinitionUpdated : DomainEvent, IPaymentFileDefinitionUpdated
    {
        public const int SupportedVersion = 1;

        public PaymentFileDefinitionUpdated(Guid id, DateTime creationDate, int version, IPaymentFileDefinition definition)
             : base(id, "PaymentFileDefinitionUpdated", creationDate, version)
        {
            this.Definition = definition;
        }

        public IPaymentFileDefinition Definition { get; }
    }
}
