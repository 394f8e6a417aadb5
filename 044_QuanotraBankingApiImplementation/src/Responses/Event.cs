using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using System;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    /// <summary>
    /// Base event class which provides <see cref="Quanotra.Banking.Api.Responses.IEvent.Identification"/> generation and <see cref="Quanotra.Banking.Api.Responses.IEvent.Type"/> initialization.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.Responses.IEvent"/>
    internal class Event : IEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Event"/> class with the specified <see cref="Quanotra.Banking.Api.Responses.EventType"/>.
        /// </summary>
        /// <param name="type">The type of the event.</param>
        public Event(EventType type)
        {
            // Each event gets a fresh GUID when it is built, so two events built from the same
            // data still carry different identifications.
            Identification = Guid.NewGuid();
            Type           = type;
        }

        /// <summary>
        /// Gets the <see cref="System.Guid"/> identification of the event.
        /// </summary>
        /// <value>The <see cref="System.Guid"/> identification of the event.</value>
        public Guid Identification { get; }

        /// <summary>
        /// Gets the <see cref="Quanotra.Banking.Api.Responses.EventType"/> of the event.
        /// </summary>
        /// <value>The <see cref="Quanotra.Banking.Api.Responses.EventType"/> of the event.</value>
        public EventType Type { get; }
    }
}
