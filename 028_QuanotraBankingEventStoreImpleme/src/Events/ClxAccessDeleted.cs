/*
 * Names a Clx access only by its AccessId Guid, tagged ClxAccessDeleted, matching the id that
 * ClxAccessCreated carries.
 */
using System;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class ClxAccessDeleted : DomainEvent, IClxAccessDeleted
    {
        public ClxAccessDeleted(Guid id, DateTime creationDate, int version, Guid accessId)
            : base(id, "ClxAccessDeleted", creationDate, version)
        {
            AccessId = accessId;
        }

        public Guid AccessId { get; }

        public const int SupportedVersion = 1;
    }
}
