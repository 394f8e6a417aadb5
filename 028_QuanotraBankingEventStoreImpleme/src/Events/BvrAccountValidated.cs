/*
 * Pairs a Bvr account Guid with an IValidationReport, tagged BvrAccountValidated.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BvrAccountValidated : DomainEvent, IBvrAccountValidated
    {
        public BvrAccountValidated(Guid id, DateTime creationDate, int version, Guid accountId, IValidationReport report)
            : base(id, "BvrAccountValidated", creationDate, version)
        {
            AccountId = accountId;
            // The report is referenced, not copied, and may be null because no check is made.
            Report = report;
        }

        public Guid AccountId { get; }

        public IValidationReport Report { get; }

        public const int SupportedVersion = 1;
    }
}
