/*
 * Holds a batch of accounting plan templates, tagged with the fixed type name
 * AccountingPlanTemplatesObsolete and the version given by the caller.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class AccountingPlanTemplatesObsolete : DomainEvent, IAccountingPlanTemplatesObsolete
    {
        public AccountingPlanTemplatesObsolete(Guid id, DateTime creationDate, int version, IAccountingPlanTemplate[] templates)
            : base(id, "AccountingPlanTemplatesObsolete", creationDate, version)
        {
            // Stores the caller's array itself, not a copy.
            Templates = templates;
        }

        public IAccountingPlanTemplate[] Templates { get; }

        public const int SupportedVersion = 1;
    }
}
