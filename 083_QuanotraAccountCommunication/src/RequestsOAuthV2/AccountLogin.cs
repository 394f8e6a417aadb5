/*
 * Builds the logged-in user from the stored OAuth header: a still-valid access token is returned
 * as is, and otherwise AccountRequest.Login obtains new tokens. Unlike the getter, it does not
 * stop when the refresh token is empty, so a credential with both id and key can still log in.
 */
using Quanotra.Account.Common;
using Quanotra.Account.Model;
using Quanotra.Account.OAuthV2;
using Quanotra.Bucket.HttpClient;
using Quanotra.Configuration.Model;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Account.Communication.RequestsOAuthV2
{
    internal class AccountLogin : IAccountValidator
    {
        public AccountLogin(IAccountManager accountManager, TokenValidator validator)
        {
            this.oAuthHeader = (Header)accountManager.GetHeaderValue();
            this.tokenValidator = validator;
        }

        private readonly Header oAuthHeader;

        private readonly TokenValidator tokenValidator;

        public async Task<IUser> GetResult(CancellationToken ct)
        {
            var refreshToken = oAuthHeader.RefreshToken;
            var accessToken = oAuthHeader.AccessToken;
            var credential = oAuthHeader.Credential;

            var user = new User(credential.id)
            {
                AccessToken = accessToken,
                RefreshToken = refreshToken
            };

            var isValid = await tokenValidator.Validate(accessToken);

            if (!isValid)
            {
                var request = new AccountRequest(credential, refreshToken, tokenValidator);

                user = await request.Login();

                // Login returns null for any failed or rejected exchange, and that surfaces here
                // as Unauthorized.
                if (user == null)
                {
                    throw new RequestException("User not logged in", System.Net.HttpStatusCode.Unauthorized);
                }
            }

            return user;

        }

    }
}
