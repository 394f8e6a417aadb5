/*
 * Domain event that, unlike ReconciliationDisabled, carries one string, CrbDocumentId, alongside
 * the base fields passed to DomainEvent as "ReconciliationEnabled".
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class ReconciliationEnabled : DomainEvent, IReconciliationEnabled
    {
        public const int SupportedVersion = 1;

        public ReconciliationEnabled(Guid id, DateTime creationDate, int version, string crbDocumentId)
            : base(id, "ReconciliationEnabled", creationDate, version)
        {
            this.CrbDocumentId = crbDocumentId;
        }

        public string CrbDocumentId { get; }
    }
}
