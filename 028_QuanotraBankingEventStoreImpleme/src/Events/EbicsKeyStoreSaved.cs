/*
 * Domain event carrying a saved key store for one Ebics record as an opaque byte array, registered
 * with DomainEvent under the name "EbicsKeyStoreSaved".
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class EbicsKeyStoreSaved : DomainEvent, IEbicsKeyStoreSaved
    {
        public const int SupportedVersion = 1;

        public EbicsKeyStoreSaved(Guid id, DateTime creationDate, int version, Guid ebicsId, byte[] store)
             : base(id, "EbicsKeyStoreSaved", creationDate, version)
        {
            this.EbicsId = ebicsId;
            // Kept by reference; the bytes are not copied.
            this.Store = store;
        }

        public Guid EbicsId { get; }

        public byte[] Store { get; }
    }
}
