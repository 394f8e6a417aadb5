/*
 * Holds a temporary session id, which MobileIdSessionFactory stores and restores as JSON.
 */
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    internal class MobileIdSession : IMobileIdSession
    {
        public MobileIdSession(string tempSessionId)
        {
            this.TempSessionId = tempSessionId;
        }

        public string TempSessionId { get; }
    }
}
