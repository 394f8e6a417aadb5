/*
 * Holds a login challenge string together with the temporary session id it belongs to, both fixed
 * at construction and converted to JSON by PostFinanceIdLoginChallengeFactory.
 */
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    internal class PostFinanceIdLoginChallenge : IPostFinanceIdLoginChallenge
    {
        public PostFinanceIdLoginChallenge(string challenge, string temporarySessionId)
        {
            this.Challenge = challenge;
            this.TemporarySessionId = temporarySessionId;
        }

        public string Challenge { get; }

        public string TemporarySessionId { get; }
    }
}
