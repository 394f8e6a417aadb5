using System;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    /// <summary>
    /// This is the base class for every event here. Id, Type, CreationDate and Version are
    /// immutable, and Type is the fixed string that each subclass passes in.
    /// </summary>
    internal class DomainEvent : IDomainEvent
    {
        public DomainEvent(Guid id, string type, DateTime creationDate, int version)
        {
            Id = id;
            Type = type;
            CreationDate = creationDate;
            Version = version;
        }

        /// <summary>
        /// A fresh id and the local time of creation, as the factory gives every event.
        /// </summary>
        public DomainEvent(string type, int version)
            : this(Guid.NewGuid(), type, DateTime.Now, version)
        {
        }

        public Guid Id { get; }

        public string Type { get; }

        public DateTime CreationDate { get; }

        public int Version { get; }
    }
}
