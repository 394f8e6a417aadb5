/*
 * Domain event with no payload of its own: only id, creation date, version and the name
 * "ReconciliationDisabled" reach DomainEvent.
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class ReconciliationDisabled : DomainEvent, IReconciliationDisabled
    {
        public const int SupportedVersion = 1;

        public ReconciliationDisabled(Guid id, DateTime creationDate, int version)
             : base(id, "ReconciliationDisabled", creationDate, version)
        {
        }
    }
}
