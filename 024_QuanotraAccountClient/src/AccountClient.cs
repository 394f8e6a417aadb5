/*
 * Chooses an account manager implementation from the configured auth type at construction, and
 * reports login state by checking for a token file in the local token folder. Only the OAuthV2
 * path also builds a token validator, and a failure there aborts construction with a network
 * SyncException. The login check does not consult the manager or validator.
 */
using System;
using System.IO;
using Quanotra.Account.Common;
using Quanotra.Account.Libcreact;
using Quanotra.Account.Model;
using Quanotra.Account.OAuth;
using Quanotra.Account.OAuthV2;
using Quanotra.Sync.Client.Exception;
using Quanotra.Sync.Common;
using Quanotra.Sync.Storage;

namespace Quanotra.Account.Client
{
    public class AccountClient
    {
        /// <summary>
        /// Stays null when the auth type is None or unrecognized.
        /// </summary>
        private IAccountManager accountManager;
        /// <summary>
        /// Assigned only in the OAuthV2 case; null for every other auth type.
        /// </summary>
        private TokenValidator tokenValidator;

        public AccountClient()
        {
            switch (SyncConfiguration.Current.Auth)
           
            {
              
                case Configuration.Model.AuthType.Libcreact:
                    
                    this.accountManager = new Libcreact.AccountManager();
                    break;
                   

                case Configuration.Model.AuthType.OAuthV1:
                    
                    this.accountManager = new OAuth.AccountManager();
                    break;
                    

                case Configuration.Model.AuthType.OAuthV2:
                    
                    this.accountManager = new OAuthV2.AccountManager();
                    
                    // Any exception from creating the validator becomes a SyncException with
                    // Network, so callers see one error type whatever failed.
                    try
                    {
                        this.tokenValidator = new TokenValidator();
                    }
                    catch (System.Exception)
                    {
                        throw new SyncException("Can't connect to login server", ErrorCode.Network);
                    }
                    
                    break;

                    // None and unmatched values leave both fields null, so later users of them
                    // must handle that.
                    case Configuration.Model.AuthType.None:
                    
                    break;

                default:
                    
                    break;
            }
        }

        public bool IsLogged()
        {
            // Only the file's existence counts, not its contents or the configured auth type.
            if (System.IO.File.Exists(Path.Combine(LocalStore.Current.TokenFolder, "token.login")))
                return true;

            return false;
        }
    }
}
