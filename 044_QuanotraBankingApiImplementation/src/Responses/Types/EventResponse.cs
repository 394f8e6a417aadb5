using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Types;
using System;

namespace Quanotra.Banking.Api.Implementation.Responses.Types
{
    /// <summary>
    /// Generic representation of an API response.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.Responses.Types.IEventResponse"/>
    internal class EventResponse : Response, IEventResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventResponse"/> class.
        /// </summary>
        /// <param name="commandId">The related command id.</param>
        /// <param name="evt">The event.</param>
        /// <param name="instanceId">The optional Instance Id</param>
        public EventResponse(Guid commandId, IEvent evt, Guid? instanceId=null) : base(commandId, ResponseType.Event, instanceId)
        {
            Event = evt;
        }

        /// <summary>
        /// The copy shares the same event instance, so it keeps the original event's
        /// identification.
        /// </summary>
        public IResponse WithInstanceId(Guid? instanceId)
        {
            return new EventResponse(CommandId, Event, instanceId);
        }

        /// <summary>
        /// Gets the event.
        /// </summary>
        /// <value>The event.</value>
        public IEvent Event { get; }
    }
}
