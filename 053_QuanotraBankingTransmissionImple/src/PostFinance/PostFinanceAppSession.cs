/*
 * Holds a key and a temporary session id, both fixed at construction; PostFinanceAppSessionFactory
 * saves and restores it as JSON.
 */
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    internal class PostFinanceAppSession : IPostFinanceAppSession
    {
        public PostFinanceAppSession(string key, string temporarySessionId)
        {
            this.Key = key;
            this.TemporarySessionId = temporarySessionId;
        }

        public string Key { get; }

        public string TemporarySessionId { get; }
    }
}
