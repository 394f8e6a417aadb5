/*
 * Checks that a user is logged in and, when needed, logs in to the account service for a server
 * URL and saves the token for it. Verify returns the logged-in user. It returns null when the auth
 * type is not OAuthV2 and the account already holds a server id for that URL.
 */
using Alririo.Localization;
using Quanotra.Account.Communication;
using Quanotra.Account.Model;
using Quanotra.Sync.Client.Exception;
using Quanotra.Sync.Common;
using NGettext;
using NLog;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Sync.Client.Environment
{
    public class LoginVerifier
    {
        public static async Task<IUser> Verify(string url, Logger logger, SyncEnvironment environment, IAccountManager accountManager)
        {
            if (string.IsNullOrEmpty(accountManager.GetUserName()))
            {
                logger.Log(LogLevel.Error, "User not logged in");
                throw new SyncException(Catalog.GetString("User not logged in"), ErrorCode.Login);
            }

            accountManager.InitializeAccount();

            try
            {
                // OAuthV2 logs in on every call. Other auth types log in only when
                // Account.ServerIds has no key equal to this URL.
                if (SyncConfiguration.Current.Auth == Configuration.Model.AuthType.OAuthV2 || !accountManager.Account.ServerIds.Keys.Contains(url))
                {
                    var service = environment.Resolver.Resolve<IAccountService>();
                    var user = await service.AccountLogin(CancellationToken.None).GetResult(CancellationToken.None);

                    accountManager.SaveToken(user, url);

                    return user;
                }
            }
            catch (System.Exception)
            {
                // Every exception from the block above ends up here, whether it came from
                // resolving the service, logging in or saving the token. It is reported as one
                // Login error, and the original exception is not kept.
                logger.Log(LogLevel.Error, "Can't login on bucket server");
                throw new SyncException(Catalog.GetString("Can't login on bucket server"), ErrorCode.Login);
            }

            return null;
        }

        private static ICatalog Catalog { get => CatalogRepository.Default.GetCatalog<LoginVerifier>(SyncConfiguration.Current.Culture); }
    }
}
