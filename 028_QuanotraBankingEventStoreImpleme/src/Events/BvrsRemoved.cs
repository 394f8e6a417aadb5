/*
 * Holds an array of Bvr string ids under the fixed type name BvrsRemoved; it differs from
 * BvrsDeleted only in that type name.
 */
using System;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BvrsRemoved : DomainEvent, IBvrsRemoved
    {
        public BvrsRemoved(Guid id, DateTime creationDate, int version, string[] bvrIds)
            : base(id, "BvrsRemoved", creationDate, version)
        {
            BvrIds = bvrIds;
        }

        public string[] BvrIds { get; }

        public const int SupportedVersion = 1;
    }
}
