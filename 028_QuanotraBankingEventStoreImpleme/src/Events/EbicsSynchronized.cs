/*
 * Domain event noting that an Ebics record was synchronized, registered with DomainEvent under the
 * name "EbicsSynchronized".
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class EbicsSynchronized : DomainEvent, IEbicsSynchronized
    {
        public const int SupportedVersion = 1;

        public EbicsSynchronized(Guid id, DateTime creationDate, int version, Guid ebicsId, DateTime date)
             : base(id, "EbicsSynchronized", creationDate, version)
        {
            this.EbicsId = ebicsId;
            this.Date = date;
        }

        public Guid EbicsId { get; }

        /// <summary>
        /// Separate from the base creationDate: the constructor takes both and stores them
        /// independently, so the two may differ.
        /// </summary>
        public DateTime Date { get; }
    }
}
