/*
 * Declares three two-phase login flows and a logout. Each phase 1 takes ILoginCredentials and
 * returns an intermediate object: a challenge, a mobile session or an app session. The matching
 * phase 2 takes that object back, so phase 1 must finish first, and only the PostFinanceId phase 2
 * also needs a passcode. Every phase 2 yields the ILoginSession that Logout later takes, and
 * Logout reports its result as a bool.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Transmission.Login;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.PostFinance
{
    public interface IEFinanceSigner
    {
        Task<IPostFinanceIdLoginChallenge> PostFinanceIdLoginPhase1(
            IUserConfig config,
            ILoginCredentials credentials,
            CancellationToken token);

        Task<ILoginSession> PostFinanceIdLoginPhase2(
            IUserConfig config,
            IPostFinanceIdLoginChallenge loginChallenge,
            string passcode,
            CancellationToken token);

        Task<IMobileIdSession> MobileIdLoginPhase1(
            IUserConfig config,
            ILoginCredentials credentials,
            CancellationToken token);

        Task<ILoginSession> MobileIdLoginPhase2(
            IUserConfig config,
            IMobileIdSession mobileSession,
            CancellationToken token);

        Task<IPostFinanceAppSession> PostFinanceAppLoginPhase1(
            IUserConfig config,
            ILoginCredentials credentials,
            CancellationToken token);

        Task<ILoginSession> PostFinanceAppLoginPhase2(
            IUserConfig config,
            IPostFinanceAppSession key,
            CancellationToken token);

        Task<bool> Logout(
            IUserConfig config,
            ILoginSession session,
            CancellationToken token);
    }
}
