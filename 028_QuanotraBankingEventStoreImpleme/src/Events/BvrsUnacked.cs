/*
 * Holds an array of Bvr string ids under the fixed type name BvrsUnacked; it differs from
 * BvrsRestored only in that type name.
 */
using System;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BvrsUnacked : DomainEvent, IBvrsUnacked
    {
        public BvrsUnacked(Guid id, DateTime creationDate, int version, string[] bvrIds)
            : base(id, "BvrsUnacked", creationDate, version)
        {
            BvrIds = bvrIds;
        }

        public string[] BvrIds { get; }

        public const int SupportedVersion = 1;
    }
}
