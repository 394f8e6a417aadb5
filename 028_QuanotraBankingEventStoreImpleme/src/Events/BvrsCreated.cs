/*
 * Carries an array of IBvrNotification objects under the type name BvrsCreated. The array and its
 * elements are referenced, and an empty or null array is stored as is.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Bvr;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BvrsCreated : DomainEvent, IBvrsCreated
    {
        public BvrsCreated(Guid id, DateTime creationDate, int version, IBvrNotification[] bvrs)
            : base(id, "BvrsCreated", creationDate, version)
        {
            Bvrs = bvrs;
        }

        public IBvrNotification[] Bvrs { get; }

        public const int SupportedVersion = 1;
    }
}
