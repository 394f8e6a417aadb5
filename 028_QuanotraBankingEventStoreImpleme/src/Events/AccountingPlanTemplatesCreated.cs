/*
 * Holds a batch of newly created accounting plan templates, tagged with the fixed type name
 * AccountingPlanTemplatesCreated and whatever version the caller passes to the base event.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class AccountingPlanTemplatesCreated : DomainEvent, IAccountingPlanTemplatesCreated
    {
        public AccountingPlanTemplatesCreated(Guid id, DateTime creationDate, int version, IAccountingPlanTemplate[] templates)
            : base(id, "AccountingPlanTemplatesCreated", creationDate, version)
        {
            // Stores the caller's array itself, not a copy.
            Templates = templates;
        }

        public IAccountingPlanTemplate[] Templates { get; }

        public const int SupportedVersion = 1;
    }
}
