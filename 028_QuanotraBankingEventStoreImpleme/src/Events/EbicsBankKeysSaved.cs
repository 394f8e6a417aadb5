/*
 * Domain event holding bank keys saved for one Ebics record: the Ebics id plus four byte arrays,
 * an E002 key and digest and an X002 key and digest. Base fields go to DomainEvent under the name
 * "EbicsBankKeysSaved".
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class EbicsBankKeysSaved : DomainEvent, IEbicsBankKeysSaved
    {
        public const int SupportedVersion = 1;

        /// <summary>
        /// The arrays are stored by reference, not copied, so later changes to a caller's array
        /// show through these getters.
        /// </summary>
        public EbicsBankKeysSaved(Guid id, DateTime creationDate, int version, Guid ebicsId, byte[] e002Key, byte[] e002Digest, byte[] x002Key, byte[] x002Digest)
             : base(id, "EbicsBankKeysSaved", creationDate, version)
        {
            this.EbicsId = ebicsId;
            this.E002Key = e002Key;
            this.E002Digest = e002Digest;
            this.X002Key = x002Key;
            this.X002Digest = x002Digest;
        }

        public Guid EbicsId { get;  }

        public byte[] E002Key { get; }

        public byte[] E002Digest { get; }

        public byte[] X002Key { get; }

        public byte[] X002Digest { get; }
    }
}
