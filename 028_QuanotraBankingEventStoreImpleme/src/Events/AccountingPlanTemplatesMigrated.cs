/*
 * Holds accounting plan template migrations, tagged with the fixed type name
 * AccountingPlanTemplatesMigrated; each tuple pairs a string in Item1 with a template in Item2.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class AccountingPlanTemplatesMigrated : DomainEvent, IAccountingPlanTemplatesMigrated
    {
        public AccountingPlanTemplatesMigrated(
            Guid id,
            DateTime creationDate,
            int version,
            Tuple<string, IAccountingPlanTemplate>[] templateMigrations
        )
            : base(id, "AccountingPlanTemplatesMigrated", creationDate, version)
        {
            // Neither the array nor its tuples are checked, so null entries are stored unchanged
            // and the caller's array is shared, not copied.
            TemplateMigrations = templateMigrations;
        }

        public Tuple<string, IAccountingPlanTemplate>[] TemplateMigrations { get; }

        public const int SupportedVersion = 1;
    }
}
