/*
 * Records one image by its string id, tagged BvImageDeleted.
 */
using System;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BvImageDeleted : DomainEvent, IBvImageDeleted
    {
        public BvImageDeleted(Guid id, DateTime creationDate, int version, string imageId)
            : base(id, "BvImageDeleted", creationDate, version)
        {
            // The imageId parameter is exposed under the property name BvrId, and a null value is
            // stored as given.
            BvrId = imageId;
        }

        public string BvrId { get; }

        public const int SupportedVersion = 1;
    }
}
