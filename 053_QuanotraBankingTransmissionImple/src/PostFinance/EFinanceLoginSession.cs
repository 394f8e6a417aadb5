/*
 * Holds the session id that EFinanceTransmitter sends as p_sess_id on every request, tagged with
 * the EFinance contract type through the base class.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Transmission.Implementation.Login;
using Quanotra.Banking.Transmission.Login;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    internal class EFinanceLoginSession : LoginSession, ILoginSession
    {
        public EFinanceLoginSession(string sessionId) : base(Model.Account.ContractType.EFinance)
        {
            this.SessionId = sessionId;
        }

        public string SessionId { get; }
    }

}
