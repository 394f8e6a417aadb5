/*
 * Domain event carrying a new payment file definition as a single IPaymentFileDefinition object,
 * passed with id, creation date and version to DomainEvent under the name
 * "PaymentFileDefinitionCreated".
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Payment;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class PaymentFileDefinitionCreated : DomainEvent, IPaymentFileDefinitionCreated
    {
        public const int SupportedVersion = 1;

        public PaymentFileDefinitionCreated(Guid id, DateTime creationDate, int version, IPaymentFileDefinition definition)
             : base(id, "PaymentFileDefinitionCreated", creationDate, version)
        {
            this.Definition = definition;
        }

        public IPaymentFileDefinition Definition { get; }
    }
}
