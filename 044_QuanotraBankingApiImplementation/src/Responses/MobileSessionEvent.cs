using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    /// <summary>
    /// Event containing information about a Mobile Id session requested by a postfinance connexion.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.Implementation.Responses.Event"/>
    internal sealed class MobileSessionEvent : Event
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MobileSessionEvent"/> class.
        /// </summary>
        /// <param name="session">The Mobile Id session.</param>
        public MobileSessionEvent(IMobileIdSession session) : base(EventType.MobileSession)
        {
            // Holds the Mobile Id session reference for the client, which completes the login. Any
            // null check is left to the caller.
            Session = session;
        }

        /// <summary>
        /// Gets the Mobile Id Session.
        /// </summary>
        /// <value>The Mobile Id Session.</value>
        public IMobileIdSession Session { get; }
    }
}
