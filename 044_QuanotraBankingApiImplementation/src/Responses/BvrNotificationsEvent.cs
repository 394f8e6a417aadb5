/*
 * Event of type BvrsNotifications that carries one chunk of BVR notifications;
 * GetBvrsCommandRunner dispatches one per chunk and the given sequence is stored as is.
 */
using System.Collections.Generic;

using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Bvr;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    sealed class BvrNotificationsEvent :
        Event
    {
        public BvrNotificationsEvent(IEnumerable<IBvrNotification> notifications)
            : base(EventType.BvrsNotifications)
        {
            this.Notifications = notifications;
        }

        public IEnumerable<IBvrNotification> Notifications { get; }
    }
}
