/*
 * Domain event recording deletion of notifications for an array of namespaces, registered with
 * DomainEvent under the name "NotificationsDeleted".
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class NotificationsDeleted : DomainEvent, INotificationsDeleted
    {
        public const int SupportedVersion = 1;

        public NotificationsDeleted(Guid id, DateTime creationDate, int version, string[] namespaces, bool childrenDeleted)
            : base(id, "NotificationsDeleted", creationDate, version)
        {
            this.Namespaces = namespaces;
            this.ChildrenDeleted = childrenDeleted;
        }

        public string[] Namespaces { get; }

        /// <summary>
        /// A single flag covers every namespace in the array; it cannot differ per namespace.
        /// </summary>
        public bool ChildrenDeleted { get; }
    }
}
