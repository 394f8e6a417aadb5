using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    internal sealed class UpdatesSubscriptionStateEvent : Event
    {
        /// <summary>
        /// Carries the subscription state exactly as given inside an UpdatesSubscriptionState event.
        /// </summary>
        public UpdatesSubscriptionStateEvent(UpdatesSubscriptionState state) : base(EventType.UpdatesSubscriptionState)
        {
            State = state;
        }
        public UpdatesSubscriptionState State { get; }
    }
}
