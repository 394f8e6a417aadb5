/*
 * Runs the clx login in two phases. LoginPhase1 starts a loopback listener on a free port and
 * builds the authorize address with form-encoded parameters. LoginPhase2 polls that listener for
 * the authorization code and trades it for tokens through RequestTokens. The same RequestTokens
 * and the static HttpClient also serve refresh-token sign-ins and the token renewal in
 * ClxSessionExtensions.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Clx;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Passport.Client;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Implementation.Clx
{
    /// <summary>
    /// Signs in to clx with the OAuth authorization-code flow: phase 1 opens a local listener and
    /// gives the authorize address for the browser, phase 2 waits for the code and trades it for
    /// tokens. A refresh token builds a new session without the browser.
    /// </summary>
    internal class ClxSigner : IClxSigner
    {
        public Tuple<ISessionListener, string> LoginPhase1(
            IUserConfig config,
            string contractNumber,
            string tenantId,
            IClxServerUrls serverUrls,
            IClxApiVersions apiVersions,
            string clientId,
            CancellationToken token)
        {
            // The redirect address uses the loopback IP, the port found by GetFreePort, and the
            // /clx/ path.
            var listener = new ClxLoginListener($"http://127.0.0.1:{GetFreePort()}/clx/");
            // Listening starts before the address is handed out, so the redirect cannot come too early.
            listener.StartAsync();
            var parameters = new Dictionary<string, string>
            {
                { serverUrls.ClientIdParam, clientId },
                { serverUrls.RedirectParam, listener.RedirectUri },
                { serverUrls.ResponseTypeParam, "code" },
                { serverUrls.ScopeParam, "openid" },
                { serverUrls.ContractNumberParam, contractNumber },
            };
            // Form encoding percent-escapes each value, such as the colons and slashes of the
            // redirect address. The content is already in memory, so Result does not wait on the
            // network.
            var address = serverUrls.AuthorizeUrl + "?" + new FormUrlEncodedContent(parameters).ReadAsStringAsync().Result;
            return new Tuple<ISessionListener, string>(new ClxSessionListener(listener), address);
        }

        public async Task<ILoginSession> LoginPhase2(
            IUserConfig config,
            IClxServerUrls serverUrls,
            IClxApiVersions apiVersions,
            ISessionListener listener,
            string clientId,
            string publicClientSecret,
            string tenantId,
            string softwareVersion,
            CancellationToken token)
        {
            var clxListener = (ClxSessionListener)listener;
            // With a five-minute timeout and a 200 ms pause, the code is checked about 1500 times
            // at most. If no code arrives, the method returns null.
            var deadline = DateTime.UtcNow + LoginTimeout;
            string code;
            while ((code = clxListener.GetCode()) == null)
            {
                if (DateTime.UtcNow > deadline)
                {
                    return null;
                }
                // Cancelling the token makes Task.Delay throw OperationCanceledException, which
                // ends the wait.
                await Task.Delay(200, token);
            }

            // The code exchange repeats the same redirect address given in phase 1, because the
            // OAuth code grant checks that they match.
            var session = await RequestTokens(serverUrls, apiVersions, tenantId, clientId, publicClientSecret.ToPrivate(), new Dictionary<string, string>
            {
                { serverUrls.GrantTypeParam, "authorization_code" },
                { serverUrls.CodeParam, code },
                { serverUrls.RedirectParam, clxListener.Listener.RedirectUri },
            });
            // The listener is disposed once the exchange has answered, before a refused code
            // throws LoginException.
            await clxListener.DisposeAsync();
            return session ?? throw new LoginException("The authorization code was refused");
        }

        public async Task<ILoginSession> CreateSessionFromRefreshToken(
            IUserConfig config,
            IClxServerUrls serverUrls,
            IClxApiVersions apiVersions,
            string refreshToken,
            string clientId,
            string publicClientSecret,
            string tenantId,
            string softwareVersion,
            CancellationToken token)
        {
            // Unlike LoginPhase2, a refused refresh token makes this method return null instead of
            // throwing.
            return await RequestTokens(serverUrls, apiVersions, tenantId, clientId, publicClientSecret.ToPrivate(), new Dictionary<string, string>
            {
                { serverUrls.GrantTypeParam, "refresh_token" },
                { serverUrls.RefreshTokenParam, refreshToken },
            });
        }

        /// <summary>
        /// Returns null for a null session or for one that is not a ClxLoginSession.
        /// </summary>
        public string RefreshTokenFromSession(ILoginSession session) => (session as ClxLoginSession)?.RefreshToken;

        /// <summary>
        /// Posts a token request; returns null when the server refuses the grant.
        /// </summary>
        internal static async Task<ClxLoginSession> RequestTokens(IClxServerUrls urls, IClxApiVersions apiVersions, string tenantId,
                                                                  string clientId, string clientSecret, Dictionary<string, string> grant)
        {
            // The caller's grant dictionary is changed in place, gaining the client id and the
            // client secret.
            grant[urls.ClientIdParam] = clientId;
            grant["client_secret"] = clientSecret;
            HttpResponseMessage response;
            try
            {
                response = await Client.PostAsync(urls.TokenUrl, new FormUrlEncodedContent(grant));
            }
            catch (HttpRequestException ex)
            {
                throw new TransmissionException("No internet connection", TransmissionException.Errors.MissingConnection, ex);
            }
            // A refused grant (400 or 401) gives null. Any other failure status throws from
            // EnsureSuccessStatusCode.
            if (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.Unauthorized)
            {
                return null;
            }
            response.EnsureSuccessStatusCode();
            var json = JObject.Parse(await response.Content.ReadAsStringAsync());
            // The access and refresh tokens are read from the JSON fields named by the server's
            // URL set. A field that is missing gives null.
            return new ClxLoginSession((string)json[urls.AccessTokenParam], (string)json[urls.RefreshTokenParam], null, tenantId, urls, apiVersions);
        }

        /// <summary>
        /// Binding to port 0 lets the operating system choose a free loopback port. The probe is
        /// stopped so the login listener can bind that port itself.
        /// </summary>
        private static int GetFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// A single HttpClient is shared by all sign-ins and by every session request in
        /// ClxSessionExtensions.
        /// </summary>
        internal static readonly HttpClient Client = new HttpClient();

        private static readonly TimeSpan LoginTimeout = TimeSpan.FromMinutes(5);
    }
}
