using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Implementation.Login;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    /// <summary>
    /// Session for the PostFinanceEFinance contract type; SessionId is sent as p_sess_id with every later request.
    /// </summary>
    internal class PostFinanceLoginSession : LoginSession
    {
        public PostFinanceLoginSession(string sessionId) : base(ContractType.PostFinanceEFinance)
        {
            this.SessionId = sessionId;
        }

        public string SessionId { get; }
    }
}
