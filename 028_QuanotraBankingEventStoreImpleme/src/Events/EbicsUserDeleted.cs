/*
 * Domain event marking deletion of an Ebics user. Beyond the base fields, which go to DomainEvent
 * under the name "EbicsUserDeleted", it carries only the Ebics id.
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class EbicsUserDeleted : DomainEvent, IEbicsUserDeleted
    {
        public const int SupportedVersion = 1;

        public EbicsUserDeleted(Guid id, DateTime creationDate, int version, Guid ebicsId)
             : base(id, "EbicsUserDeleted", creationDate, version)
        {
            this.EbicsId = ebicsId;
        }

        public Guid EbicsId { get; }
    }
}
