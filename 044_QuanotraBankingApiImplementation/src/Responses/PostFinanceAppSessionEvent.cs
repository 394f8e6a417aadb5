using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    /// <summary>
    /// Event containing information about a PostFinance app authentication.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.Implementation.Responses.Event"/>
    internal sealed class PostFinanceAppSessionEvent : Event
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PostFinanceAppSessionEvent"/> class.
        /// </summary>
        /// <param name="session">The PostFinance app session.</param>
        public PostFinanceAppSessionEvent(IPostFinanceAppSession session) : base(EventType.PostFinanceAppSession)
        {
            // Holds the app session unchanged so the client can drive the PostFinance app login.
            Session = session;
        }

        /// <summary>
        /// Gets the PostFinance app session.
        /// </summary>
        /// <value>The PostFinance app session.</value>
        public IPostFinanceAppSession Session { get; }
    }
}
