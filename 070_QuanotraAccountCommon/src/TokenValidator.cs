/*
 * Checks JWT access tokens against a signing key fetched from the key server's JWK endpoint. The
 * constructor blocks until the first key arrives, so construction fails if the fetch or the parse
 * fails. Validate parses and checks the token, and on any failure it refetches the key once and
 * retries, which covers a rotated key. ParsedToken keeps the result of the most recent parse.
 */
using Quanotra.Auth;
using Quanotra.Configuration.Model;
using Quanotra.Net.Utilities;
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Quanotra.Account.Common
{
    public class TokenValidator
    {
        // The QUANOTRA_AUTH_URL setting points the key server elsewhere, e.g. at a local one; the
        // sync client sets it to its identity server (set-id-srv-uri).
        public static string PartoutRootUrl { get; set; } = System.Environment.GetEnvironmentVariable("QUANOTRA_AUTH_URL") ?? "https://keys.example/";
        private static readonly string LocalhostRootUrl = "http://localhost:5000/";

        /// <summary>
        /// Wait() blocks the calling thread, and any failure surfaces wrapped in an
        /// AggregateException.
        /// </summary>
        public TokenValidator()
        {
            this.UpdateAuthKey().Wait();
        }

        public async Task<bool> Validate(string accessToken)
        {
            if ( string.IsNullOrEmpty(accessToken) )
            {
                return false;
            }
            // ExecuteParseAndValidate sets ParsedToken before the validity check, so a token that
            // parses but fails the check still leaves ParsedToken set while Validate returns
            // false.
            this.ParsedToken = null;
            try
            {
                await this.ExecuteParseAndValidate(accessToken);
            }
            catch (Exception ex)
            {
                // This call sits outside the inner try, so a failed key fetch here propagates out
                // of Validate instead of returning false.
                await this.UpdateAuthKey();
                try
                {
                    await this.ExecuteParseAndValidate(accessToken);
                }
                catch (Exception ex2)
                {
                    return false;
                }
            }

            return true;
        }

        private WebKey AuthKey { get; set; }
        private DateTime LastAuthKeyUpdate { get; set; }

        public WebToken ParsedToken { get; private set; }

        private async Task UpdateAuthKey()
        {
            var rootUrl = PartoutRootUrl;
            // The root is concatenated directly, so it must end with a slash, for example a root
            // ending in / gives root + auth/v2/keys/jwk.
            var urlStr = $"{rootUrl}auth/v2/keys/jwk";
            using (var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {

                string keysJson = null;
                keysJson = await httpClient.GetStringAsync(urlStr);
                // Success is judged only by error being non-null, and on failure AuthKey keeps its
                // previous value.
                WebKeyFactory.TryParse(keysJson, out WebKey key, out var error);
                if (error != null)
                {
                    throw new Exception("Failed to parse");
                }

                this.AuthKey = key;
                this.LastAuthKeyUpdate = DateTime.Now;
                return;
            }

        }

        /// <summary>
        /// The token is checked in two passes: first it is parsed against the RSA form of the key,
        /// then JwtReader checks issuer, audience and signature against the JWK form.
        /// </summary>
        public async Task ExecuteParseAndValidate(string accessToken)
        {
            this.ParsedToken = this.ParseToken(accessToken);
            var reader = JwtReader.Parse(accessToken);
            var checkValidity = reader.CheckValidity("issuer.example", "audience.example", this.AuthKey.CreateJwk(), null);
            if ( !checkValidity )
            {
                throw new Exception("Invalid accessToken");
            }
        }

        /// <summary>
        /// Throws whenever the factory reports an error, so callers never receive a token whose
        /// parse failed.
        /// </summary>
        public WebToken ParseToken(string accessToken)
        {
            var rsa = this.AuthKey.ToRSA();
            WebTokenFactory.TryParse(rsa, accessToken, out WebToken token, out var error);
            if (error != null)
            {
                throw new Exception("Failed to parse");
            }
            return token;
        }
    }
}
