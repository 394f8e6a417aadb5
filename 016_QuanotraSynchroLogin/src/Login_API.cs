/*
 * Gives callers one entry point for login. The constructor chooses an account manager from the
 * login type and hands it the storage. Every other method forwards login, logout, session queries
 * and token work to that manager and returns its result.
 */
using System;
using Quanotra.Synchro.Login.Interfaces;
using Quanotra.Synchro.Login.Storage;
using System.Threading.Tasks;

namespace Quanotra.Synchro.Login
{
    public enum LoginType
    {
        OAuth_V2 = 4
    }

    public class Login_API
    {
        /// <summary>
        /// Assigned once in the constructor and read by every forwarding method below.
        /// </summary>
        readonly IAccountManager accountManager;

        /// <summary>
        /// Only OAuth_V2 assigns a manager, which receives the given storage.
        /// </summary>
        public Login_API(LoginType type, ILoginStorage storage)
        {
            if(type == LoginType.OAuth_V2)
            {
                accountManager = new OAuth_V2.AccountManager(storage);
            }
        }

        public async Task ExecuteLogin(string username, string password, string scope)
        {
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context.
            await accountManager.Login(username, password, scope).ConfigureAwait(false);

        }

        public async Task ExecuteLogout()
        {
            await accountManager.Logout().ConfigureAwait(false);
        }

        public async Task<bool> UserIsLogged()
        {
            return await accountManager.UserIsLogged().ConfigureAwait(false);
        }

        public async Task<IAccount> GetLoggedUser()
        {
            return await accountManager.GetLoggedUser();
        }

        public async Task<string> GetLoggedUserName()
        {
            // Returns null rather than throwing when the manager reports no logged user.
            return (await accountManager.GetLoggedUser())?.UserName;
        }

        public string ExtractUserFromToken(string accessToken)
        {
            return accountManager.ExtractUserFromToken(accessToken);
        }

        public async Task<bool> ValidateToken(string jwt)
        {
            return await accountManager.ValidateToken(jwt);
        }
    }
}
