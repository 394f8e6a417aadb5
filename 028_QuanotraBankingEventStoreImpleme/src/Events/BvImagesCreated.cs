/*
 * Holds a batch of images, tagged BvImagesCreated; each tuple pairs a string with a byte array.
 */
using System;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BvImagesCreated : DomainEvent, IBvImagesCreated
    {
        public BvImagesCreated(Guid id, DateTime creationDate, int version, Tuple<string, byte[]>[] images)
            : base(id, "BvImagesCreated", creationDate, version)
        {
            // The outer array and every byte array are held by reference, not copied.
            Images = images;
        }

        public Tuple<string, byte[]>[] Images { get; }

        public const int SupportedVersion = 1;
    }
}
