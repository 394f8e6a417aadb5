/*
 * Domain event recording that notifications were added for a set of element id strings under one
 * namespace, passed to DomainEvent as "ElementsNotificationsAdded".
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Notification;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class ElementsNotificationsAdded : DomainEvent, IElementsNotificationsAdded
    {
        public const int SupportedVersion = 1;

        /// <summary>
        /// The parameter nameSpace is stored in Namespace. The array is kept by reference, and no
        /// check is made here on null or empty input.
        /// </summary>
        public ElementsNotificationsAdded(Guid id, DateTime creationDate, int version, string nameSpace, string[] elementsIds)
             : base(id, "ElementsNotificationsAdded", creationDate, version)
        {
            this.Namespace = nameSpace;
            this.ElementsIds = elementsIds;
        }

        public string Namespace { get; }

        public string[] ElementsIds { get; }
    }
}
