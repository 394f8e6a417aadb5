/*
 * Domain event for restoring an Ebics user. Unlike EbicsUserCreated, the user, partner and host
 * arrive as plain string ids rather than model objects, together with the letters and a validated
 * flag. The base fields go to DomainEvent as "EbicsUserRestored".
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Ebics;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class EbicsUserRestored : DomainEvent, IEbicsUserRestored
    {
        public const int SupportedVersion = 1;

        public EbicsUserRestored(Guid id, DateTime creationDate, int version, Guid ebicsId, string userId, string partnerId, string hostId, IEbicsLetters letters, bool validated)
             : base(id, "EbicsUserRestored", creationDate, version)
        {
            this.EbicsId = ebicsId;
            this.UserId = userId;
            this.PartnerId = partnerId;
            this.HostId = hostId;
            this.Letters = letters;
            this.Validated = validated;
        }

        public Guid EbicsId { get; }

        public string UserId { get; }

        public string PartnerId { get; }

        public string HostId { get; }

        public IEbicsLetters Letters { get; }

        /// <summary>
        /// A plain bool, so a restored user is always recorded as either validated or not.
        /// </summary>
        public bool Validated { get; }
    }
}
