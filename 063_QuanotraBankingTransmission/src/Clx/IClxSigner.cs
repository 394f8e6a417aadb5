/*
 * Declares a two-step login and a refresh-token path, each ending in an ILoginSession. LoginPhase1
 * returns an ISessionListener paired with a string. LoginPhase2 takes that listener back, so phase
 * 1 must finish first and its listener must be kept until phase 2. RefreshTokenFromSession and
 * CreateSessionFromRefreshToken form a round trip that rebuilds a session from a stored string.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Login;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Clx
{
    public interface IClxSigner
    {
        /// <summary>
        /// Synchronous, unlike the other two session builders; the tuple carries the listener plus
        /// a string.
        /// </summary>
        Tuple<ISessionListener, string> LoginPhase1(
            IUserConfig config,
            string contractNumber,
            string tenantId,
            IClxServerUrls serverUrls,
            IClxApiVersions apiVersions,
            string clientId,
            CancellationToken token);

        Task<ILoginSession> LoginPhase2(
            IUserConfig config,
            IClxServerUrls serverUrls,
            IClxApiVersions apiVersions,
            ISessionListener listener,
            string clientId,
            string publicClientSecret,
            string tenantId,
            string softwareVersion,
            CancellationToken token);

        Task<ILoginSession> CreateSessionFromRefreshToken(
            IUserConfig config,
            IClxServerUrls serverUrls,
            IClxApiVersions apiVersions,
            string refreshToken,
            string clientId,
            string publicClientSecret,
            string tenantId,
            string softwareVersion,
            CancellationToken token);

        string RefreshTokenFromSession(ILoginSession session);
    }
}
