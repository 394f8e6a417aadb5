/*
 * Login posts a password-grant form to the token endpoint and stores the raw JSON response body
 * under the username. GetLoggedUser reads that stored JSON back, takes its access_token, and finds
 * the user name by decoding the token's payload locally. UserIsLogged chains GetLoggedUser and
 * ValidateToken, and Logout deletes the stored account.
 */
namespace Quanotra.Synchro.Login.OAuth_V2
{
    using Quanotra.Synchro.Login.Interfaces;
    using Quanotra.Synchro.Login.Storage;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Text;
    using System.Text.Json;
    using System.Threading.Tasks;

    /// <summary>
    /// Signs in with the password grant of the OAuth V2 identity server (setting
    /// QUANOTRA_OAUTH_AUTHORITY, default https://localhost:44339) and keeps the token response
    /// in the login storage.
    /// </summary>
    public class AccountManager : IAccountManager
    {
        /// <summary>
        /// Holds the token response JSON written by Login and read by GetLoggedUser; LoginFileExist
        /// checks its TokenFilePath.
        /// </summary>
        private readonly ILoginStorage storage;

        public AccountManager(ILoginStorage storage)
        {
            this.storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }

        /// <summary>
        /// Read on every use, so a changed environment variable takes effect at the next Login.
        /// </summary>
        private static string Authority => Environment.GetEnvironmentVariable("QUANOTRA_OAUTH_AUTHORITY") ?? "https://localhost:44339";

        public async Task Login(string username, string password, string scope)
        {
            using var client = new HttpClient();
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "password",
                ["client_id"] = "synchro",
                ["username"] = username,
                ["password"] = password,
                ["scope"] = scope,
            });
            // TrimEnd keeps an authority ending in "/" from producing "//connect/token".
            var response = await client.PostAsync(Authority.TrimEnd('/') + "/connect/token", form).ConfigureAwait(false);
            var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // A failed request throws with the server's body in the message and stores nothing, so
            // any previously stored account stays in place.
            if (!response.IsSuccessStatusCode)
            {
                throw new UnauthorizedAccessException("Login failed: " + body);
            }

            // The whole response body is stored, not just the token; GetLoggedUser parses
            // access_token out of it later.
            await this.storage.SaveAccount(body, username).ConfigureAwait(false);
        }

        public Task Logout()
        {
            this.storage.DeleteAccount();
            return Task.CompletedTask;
        }

        public async Task<bool> UserIsLogged()
        {
            var account = await this.GetLoggedUser().ConfigureAwait(false);
            // With no stored account this returns false without decoding anything; parse errors
            // raised inside GetLoggedUser are not caught here.
            return account != null && await this.ValidateToken(account.AccessToken).ConfigureAwait(false);
        }

        public async Task<IAccount> GetLoggedUser()
        {
            var json = await this.storage.GetAccount().ConfigureAwait(false);
            // Null or empty stored text means nobody is logged in.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            // GetProperty throws KeyNotFoundException when the stored JSON has no access_token.
            var token = JsonDocument.Parse(json).RootElement.GetProperty("access_token").GetString();
            return new Account(this.ExtractUserFromToken(token), token);
        }

        /// <summary>
        /// The "name" claim of the token, else its "sub".
        /// </summary>
        public string ExtractUserFromToken(string accessToken)
        {
            var claims = Payload(accessToken);
            // When the token has neither "name" nor "sub", GetProperty throws
            // KeyNotFoundException.
            return (claims.TryGetProperty("name", out var name) ? name : claims.GetProperty("sub")).GetString();
        }

        /// <summary>
        /// A token is valid until its "exp" time.
        /// </summary>
        public Task<bool> ValidateToken(string jwt)
        {
            try
            {
                // exp is in Unix seconds and is compared strictly with the current UTC time, with
                // no allowance for clock skew; an exp one second in the past gives false.
                var expiry = DateTimeOffset.FromUnixTimeSeconds(Payload(jwt).GetProperty("exp").GetInt64());
                return Task.FromResult(expiry > DateTimeOffset.UtcNow);
            }
            catch (Exception)
            {
                // Any failure, such as a missing segment, bad Base64, or a missing or non-integer
                // exp, reads as invalid instead of throwing.
                return Task.FromResult(false);
            }
        }

        public bool LoginFileExist()
        {
            // Checks only that the file exists, not its content or whether the token is still
            // valid.
            return File.Exists(this.storage.TokenFilePath);
        }

        private static JsonElement Payload(string jwt)
        {
            // Takes the second dot-separated segment, the payload, and maps Base64url to Base64; a
            // string without a dot throws IndexOutOfRangeException.
            var part = jwt.Split('.')[1].Replace('-', '+').Replace('_', '/');
            // Pads to a multiple of 4: a length of 10 gives (4 - 2) % 4 = 2 '=' characters, and a
            // length of 12 gives none.
            part = part.PadRight(part.Length + ((4 - (part.Length % 4)) % 4), '=');
            return JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(part))).RootElement;
        }

        private sealed class Account : IAccount
        {
            public Account(string userName, string accessToken)
            {
                this.UserName = userName;
                this.AccessToken = accessToken;
            }

            public string UserName { get; }

            public string AccessToken { get; }
        }
    }
}
