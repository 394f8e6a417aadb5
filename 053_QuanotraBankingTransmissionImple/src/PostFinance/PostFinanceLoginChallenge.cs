/*
 * Immutable value holding the challenge text and the temporary session id from the first login
 * response. LoginPhase2 later sends the temporary id back with the passcode.
 */
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    internal class PostFinanceLoginChallenge : IPostFinanceLoginChallenge
    {
        public PostFinanceLoginChallenge(string challenge, string temporarySessionId)
        {
            this.Challenge = challenge;
            this.TemporarySessionId = temporarySessionId;
        }

        public string Challenge { get; }

        public string TemporarySessionId { get; }
    }
}
