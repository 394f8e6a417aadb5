/*
 * Keeps the current account's credentials on disk in protected form and serves them back decoded.
 * SaveToken(userName, password) writes a JSON account per user, keeps any server ids already
 * stored for that user, and records the user name in token.login. The IUser overload later adds a
 * uri-to-server-id entry to that same file. GetUserName and GetHeaderValue read the stored token
 * back through TokenManager and Protector.Unprotect. The account and userName fields cache what
 * was last loaded or saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
#nullable enable
using Quanotra.Account.Common;
using Quanotra.Account.Model;
using Quanotra.Utility;
using Newtonsoft.Json;
using Quanotra.Sync.Storage;

namespace Quanotra.Account.Libcreact
{
    public class AccountManager : IAccountManager
    {
        /// <summary>
        /// Holds Name and Password in protected form, as Protector.Protect returned them; the
        /// private SaveToken needs it set first.
        /// </summary>
        private IAccount? account = null;

        private string userName = "";

        public void InitializeAccount()
        {
            account = TokenManager.InitializeAccount<Account>(authentication);
        }

        public IHeader GetHeaderValue()
        {
            // The header carries plain credentials: the stored values are unprotected and
            // reserialized, then the JSON is Base64-encoded as UTF-8.
            var tempAccount = JsonConvert.DeserializeObject<Account>(TokenManager.GetToken(authentication));

            var username = Protector.Unprotect(tempAccount.Name);
            var password = Protector.Unprotect(tempAccount.Password);
            var serverId = tempAccount.ServerIds;

            var jsonAccount = JsonConvert.SerializeObject(new Account(username, password, serverId));

            return new Header(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(jsonAccount)));
        }

        public string GetUserName()
        {
            // Once set, the cached name is returned without rereading the token.
            if (!string.IsNullOrEmpty(userName))
            {
                return userName;
            }

            account = TokenManager.InitializeAccount<Account>(authentication);
            userName = Protector.Unprotect(account.Name);

            return userName;
        }

        public string GetUserMail()
        {
            return GetUserName();
        }

        public void RemoveToken()
        {
            TokenManager.RemoveToken();
        }

        public void SaveToken(string userName, string password)
        {
            var username = Protector.Protect(userName);
            var pwd = Protector.Protect(password);
            var ids = new Dictionary<string, Guid>();
            account = new Account(username, pwd, ids);

            var path = Path.Combine(LocalStore.Current.TokenLibCreActFolder, userName);

            // Reusing the stored ServerIds keeps server mappings from being lost when the same
            // user saves credentials again.
            if (File.Exists(path))
            {
                var previousAccount = JsonConvert.DeserializeObject<Account>(TextFile.ReadAllText(path));
                account = new Account(username, pwd, previousAccount!.ServerIds);
            }

            var json = JsonConvert.SerializeObject(account);

            TokenManager.WriteToken(path, json);
            TokenManager.WriteToken(tokenPath, userName);
        }

        public void SaveToken(IUser? user, string uri)
        {
            // The cast requires a User instance; any other IUser implementation throws
            // InvalidCastException here.
            var u = (User?)user;

            SaveToken(u!.Identity.UserLogin, uri, u.ServerId);
        }

        public IAccount? Account
            => account;

        private void SaveToken(string userName, string uri, Guid serverId)
        {
            var path = Path.Combine(LocalStore.Current.TokenLibCreActFolder, userName);

            // Without an existing file for this user nothing is written; an existing entry for uri
            // is replaced.
            if (File.Exists(path))
            {
                var tempAccount = JsonConvert.DeserializeObject<Account>(TextFile.ReadAllText(path));
                tempAccount!.ServerIds[uri] = serverId;
                var json = JsonConvert.SerializeObject(new Account(account!.Name, account.Password, tempAccount.ServerIds));

                TokenManager.WriteToken(path, json);
            }
        }

        private static string tokenPath
            => Path.Combine(LocalStore.Current.TokenFolder, "token.login");

        private static Configuration.Model.AuthType authentication
            => Configuration.Model.AuthType.Libcreact;
    }
}
