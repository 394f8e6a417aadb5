/*
 * Resolves the current user from the stored OAuth header, with no server call while its access
 * token still validates. Otherwise it logs in again through AccountRequest. It throws an
 * Unauthorized RequestException if there is no refresh token or if the renewed login returns null.
 */
using Quanotra.Account.Common;
using Quanotra.Account.Model;
using Quanotra.Account.OAuthV2;
using Quanotra.Bucket.HttpClient;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Account.Communication.RequestsOAuthV2
{
    internal class AccountGetter : IAccountValidator
    {
        public AccountGetter(IAccountManager accountManager, TokenValidator validator)
        {
            // GetHeaderValue must return a Header here, or the cast throws InvalidCastException in
            // the constructor.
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

            // With no valid access token and no refresh token there is nothing to renew with, so
            // it fails before any network call.
            if (!isValid && string.IsNullOrEmpty(refreshToken))
            {
                throw new RequestException("User not logged in", System.Net.HttpStatusCode.Unauthorized);
            }

            if (!isValid)
            {
                // Login takes the credential route when id and key are both set, and the
                // refresh-token route otherwise.
                var request = new AccountRequest(credential, refreshToken, tokenValidator);

                user = await request.Login();

                if (user == null)
                {
                    throw new RequestException("User not logged in", System.Net.HttpStatusCode.Unauthorized);
                }
            }

            return user;
        }
    }
}
