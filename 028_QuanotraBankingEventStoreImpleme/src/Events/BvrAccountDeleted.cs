/*
 * Identifies a Bvr account only by its Guid, tagged BvrAccountDeleted, with the version supplied
 * by the caller.
 */
using System;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BvrAccountDeleted : DomainEvent, IBvrAccountDeleted
    {
        public BvrAccountDeleted(Guid id, DateTime creationDate, int version, Guid accountId)
            : base(id, "BvrAccountDeleted", creationDate, version)
        {
            AccountId = accountId;
        }

        public Guid AccountId { get; }

        public const int SupportedVersion = 1;
    }
}
