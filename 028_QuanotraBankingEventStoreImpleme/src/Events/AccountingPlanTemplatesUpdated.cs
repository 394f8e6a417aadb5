/*
 * Holds a batch of accounting plan templates, tagged with the fixed type name
 * AccountingPlanTemplatesUpdated and the version given by the caller.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class AccountingPlanTemplatesUpdated : DomainEvent, IAccountingPlanTemplatesUpdated
    {
        public AccountingPlanTemplatesUpdated(Guid id, DateTime creationDate, int version, IAccountingPlanTemplate[] templates)
            : base(id, "AccountingPlanTemplatesUpdated", creationDate, version)
        {
            // Stores the caller's array itself, not a copy.
            Templates = templates;
        }

        public IAccountingPlanTemplate[] Templates { get; }

        public const int SupportedVersion = 1;
    }
}
