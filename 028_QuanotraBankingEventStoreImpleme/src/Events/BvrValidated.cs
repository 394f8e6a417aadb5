/*
 * Pairs a Bvr string id with an IValidationReport, tagged BvrValidated. Unlike
 * BvrAccountValidated, the subject id here is a string, not a Guid.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BvrValidated : DomainEvent, IBvrValidated
    {
        public BvrValidated(Guid id, DateTime creationDate, int version, string bvrId, IValidationReport report)
            : base(id, "BvrValidated", creationDate, version)
        {
            BvrId = bvrId;
            Report = report;
        }

        public string BvrId { get; }

        public IValidationReport Report { get; }

        public const int SupportedVersion = 1;
    }
}
