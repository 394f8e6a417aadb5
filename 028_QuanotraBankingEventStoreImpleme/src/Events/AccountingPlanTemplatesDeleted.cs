/*
 * Holds the string ids of a batch of accounting plan templates, tagged with the fixed type name
 * AccountingPlanTemplatesDeleted.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class AccountingPlanTemplatesDeleted : DomainEvent, IAccountingPlanTemplatesDeleted
    {
        public AccountingPlanTemplatesDeleted(Guid id, DateTime creationDate, int version, string[] templateIds)
            : base(id, "AccountingPlanTemplatesDeleted", creationDate, version)
        {
            // The array is kept by reference, and a null or empty array is accepted as is.
            TemplateIds = templateIds;
        }

        public string[] TemplateIds { get; }

        public const int SupportedVersion = 1;
    }
}
