/*
 * Logs out by cancelling the stored refresh token through AccountRequest, using the header read
 * once at construction; errors from the cancel request are swallowed inside Logout.
 */
using Quanotra.Account.Model;
using Quanotra.Account.OAuthV2;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Account.Communication.RequestsOAuthV2
{
    internal class AccountLogout : IAccount
    {
        public AccountLogout(IAccountManager accountManager)
        {
            this.oAuthHeader = (Header)accountManager.GetHeaderValue();
        }

        private readonly Header oAuthHeader;

        public async Task GetResult(CancellationToken ct)
        {
            var accountRequest = new AccountRequest(oAuthHeader.RefreshToken);

            await accountRequest.Logout();
        }
    }
}
