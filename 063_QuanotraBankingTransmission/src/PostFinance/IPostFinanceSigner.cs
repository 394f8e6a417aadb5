/*
 * Declares two login flows, each run in two steps, plus logout. The first step returns a challenge
 * or a mobile session object. The second step takes that object and returns the ILoginSession used
 * for later calls.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Transmission.Login;

using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.PostFinance
{
    public interface IPostFinanceSigner
    {
        Task<IPostFinanceLoginChallenge> LoginPhase1(IUserConfig config, ILoginCredentials credentials, CancellationToken token = default(CancellationToken));
        /// <summary>
        /// Needs the challenge from LoginPhase1 plus a passcode, so it must run after phase 1.
        /// </summary>
        Task<ILoginSession> LoginPhase2(IUserConfig config, IPostFinanceLoginChallenge loginChallenge, string passcode, CancellationToken token = default(CancellationToken));

        Task<IPostFinanceMobileSession> MobileLoginPhase1(IUserConfig config, ILoginCredentials credentials, CancellationToken token = default(CancellationToken));
        /// <summary>
        /// Takes only the object from MobileLoginPhase1, with no passcode.
        /// </summary>
        Task<ILoginSession> MobileLoginPhase2(IUserConfig config, IPostFinanceMobileSession mobileSession, CancellationToken token = default(CancellationToken));

        Task<bool> Logout(IUserConfig config, ILoginSession session, CancellationToken token = default(CancellationToken));
    }
}
