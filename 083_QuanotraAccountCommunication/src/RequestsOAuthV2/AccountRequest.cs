/*
 * Talks to the identity server's OAuth v2 endpoints. Login picks a credential or a refresh-token
 * request and reads refresh_token and access_token from the JSON reply. It then validates the
 * access token with TokenValidator and checks its scope and nonce claims, returning the new User
 * or null on any failure. Logout cancels the refresh token and ignores errors.
 */
using Quanotra.Account.Common;
using Quanotra.Account.OAuthV2;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Quanotra.Account.Communication.RequestsOAuthV2
{
    internal class AccountRequest
    {
        /// <summary>
        /// Leaves Credential default and TokenValidator null, so this constructor suits Logout,
        /// which reads neither.
        /// </summary>
        public AccountRequest(string refreshToken)
        {
            this.RefreshToken = refreshToken;
        }

        public AccountRequest((string userId, string key) credential, string refreshToken, TokenValidator validator)
        {
            this.Credential = credential;
            this.RefreshToken = refreshToken;
            this.TokenValidator = validator;
        }

        // Both auth roots are the identity server that serves the token keys.
        private static string PartoutRootUrl => TokenValidator.PartoutRootUrl;

        private static string LocalhostRootUrl => TokenValidator.PartoutRootUrl;

        public (string userId, string key) Credential { get; }

        public string RefreshToken { get; }

        public TokenValidator TokenValidator { get; }

        public async Task<User> Login()
        {
            var user = new User(this.Credential.userId);
            // A fresh nonce per call; it is sent in the request and must come back in the token's
            // nonce claim.
            var nonce = System.Guid.NewGuid().ToString();

            string requestUri;
            HttpClient httpClient;

            // Both id and key present means client-secret login; anything else falls back to the
            // refresh token, even if it is empty.
            if (!string.IsNullOrEmpty(Credential.userId)
                && !string.IsNullOrEmpty(Credential.key))
            {
                CredentialLogin(nonce, out httpClient, out requestUri);
            }
            else
            {
                RefreshLogin(nonce, out httpClient, out requestUri);
            }

            try
            {
                // The client is disposed after the single GET, and each call builds a new one.
                using (httpClient)
                {
                    var json = JObject.Parse(await httpClient.GetStringAsync(requestUri));
                    // A missing key makes the indexer return null and ToString throw, which the
                    // catch below turns into a null result.
                    var refreshToken = json["refresh_token"].ToString();
                    var accessToken = json["access_token"].ToString();

                    user.RefreshToken = refreshToken;
                    user.AccessToken = accessToken;
                }

                var isValid = await TokenValidator.Validate(user.AccessToken);

                if (!isValid)
                {
                    throw new Exception("Invalid token received");
                }

                // Claims are read from TokenValidator.ParsedToken after Validate; a scope other
                // than sync, or a nonce other than the one sent, rejects the token.
                foreach (var claim in TokenValidator.ParsedToken.Claims)
                {
                    if (claim.Type == "scope" && claim.Value != "sync")
                    {
                        throw new Exception("Invalid token received");
                    }

                    if (claim.Type == "nonce" && claim.Value != nonce)
                    {
                        throw new Exception("Invalid token received");
                    }
                }
            }
            catch (Exception e)
            {
                var loggedUri = string.IsNullOrEmpty(RefreshToken) ? requestUri : requestUri.Replace(RefreshToken, "***");

                System.Diagnostics.Trace.WriteLine("OAuth call " + loggedUri + " : " + e.Message);

                // Network, parse and validation failures all end here; callers treat null as not
                // logged in.
                return null;
            }

            return user;
        }

        public async Task Logout()
        {
            try
            {
                var requestUri = PartoutRootUrl + "auth/v2/token/cancel/" + RefreshToken;

                var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

                using (httpClient)
                {
                    await httpClient.GetStringAsync(requestUri);
                }

            }
            catch (Exception)
            {

            }
        }

        private void CredentialLogin(string nonce, out HttpClient httpClient, out string requestUri)
        {
            requestUri = PartoutRootUrl + "auth/v2/user/authenticate/" + Credential.userId + "?personaId=0&scope=sync&nonce=" + nonce;

            httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
            // The key travels only in this header, never in the logged URI.
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Client-Secret", Credential.key);
        }

        private void RefreshLogin(string nonce, out HttpClient httpClient, out string requestUri)
        {
            requestUri = PartoutRootUrl + "auth/v2/token/refresh/" + RefreshToken + "?scope=sync&nonce=" + nonce;

            httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        }

    }
}
