using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    /// <summary>
    /// Event containing information about a PostFinance login challenge requested by a postfinance connexion.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.Implementation.Responses.Event"/>
    internal sealed class PostFinanceChallengeEvent : Event
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PostFinanceChallengeEvent"/> class.
        /// </summary>
        /// <param name="challenge">The login challenge.</param>
        public PostFinanceChallengeEvent(IPostFinanceIdLoginChallenge challenge) : base(EventType.PostFinanceChallenge)
        {
            // The challenge is passed through unchanged so the client can present it to the user.
            Challenge = challenge;
        }

        /// <summary>
        /// Gets the login challenge.
        /// </summary>
        /// <value>The login challenge.</value>
        public IPostFinanceIdLoginChallenge Challenge { get; }
    }
}
