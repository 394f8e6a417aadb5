/*
 * Immutable holder for the temporary session id from the mobile first login step, which
 * MobileLoginPhase2 posts back.
 */
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    internal class PostFinanceMobileSession : IPostFinanceMobileSession
    {
        public PostFinanceMobileSession(string tempSessionId)
        {
            this.TempSessionId = tempSessionId;
        }

        public string TempSessionId { get; }
    }
}
