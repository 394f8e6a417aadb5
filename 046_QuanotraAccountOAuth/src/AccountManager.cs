/*
 * Stores OAuth account data as JSON in a per-user file under the OAuth token folder, and writes
 * the current user name to token.login. SaveToken(userName, password) protects the credentials,
 * keeps any tokens already in that user's file, and writes both files. SaveToken(IUser, uri) then
 * adds a server id and new tokens, but only when the user's file already exists. GetHeaderValue
 * reads the token back through TokenManager, unprotects name and password, and returns them
 * Base64-encoded with the tokens. The cached account and user name fields are shared across these
 * calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Quanotra.Account.Common;
using Quanotra.Account.Model;
using Quanotra.Configuration.Model;
using Quanotra.Sync.Storage;
using Quanotra.Utility;
using Newtonsoft.Json;

namespace Quanotra.Account.OAuth
{
	public class AccountManager : IAccountManager
	{
		public void InitializeAccount()
		{
			this.account = TokenManager.InitializeAccount<Account>(AccountManager.authentication);
		}

		public IHeader GetHeaderValue()
		{
			// The stored JSON holds protected name and password, so both are unprotected below
			// before use.
			var account = JsonConvert.DeserializeObject<Account>(TokenManager.GetToken(AccountManager.authentication));

			var guidTokens = account.ServerIds;
			var refreshToken = account.RefreshToken;
			var accessToken = account.AccessToken;
			var name = Protector.Unprotect(account.Name);
			var password = Protector.Unprotect(account.Password);

			// Only name, password and server ids go into the credential, so the tokens serialize
			// as null. The JSON text is then UTF-8 encoded and turned into Base64.
			string rawcredential = JsonConvert.SerializeObject(new Account(name, password, guidTokens));
			var credential = Convert.ToBase64String(Encoding.UTF8.GetBytes(rawcredential));

			return new Header(guidTokens, refreshToken, accessToken, credential);
		}

		public string GetUserName()
		{
			// An empty cached name counts as missing and triggers a reload.
			if (!string.IsNullOrEmpty(this.userName))
			{
				return this.userName;
			}

			// Also replaces the cached account, not only the name.
			this.account = TokenManager.InitializeAccount<Account>(AccountManager.authentication);
			this.userName = Protector.Unprotect(this.account.Name);

			return this.userName;
		}

		public string GetUserMail()
		{
			// The user name doubles as the mail address.
			return this.GetUserName();
		}

		public void RemoveToken()
		{
			TokenManager.RemoveToken();
		}

		public void SaveToken(string userName, string password)
		{
			string name = Protector.Protect(userName);
			string passWord = Protector.Protect(password);
			// A new account starts with an empty, non-null server map, which the private SaveToken
			// relies on when it indexes into it.
			var retval = new Dictionary<string, Guid>();

			this.account = new Account(name, passWord, retval);

			// The file is named after the plain user name, not the protected one.
			var tokenPath = Path.Combine(LocalStore.Current.TokenOAuthFolder, userName);

			// Recover previously saved tokens
			if (File.Exists(tokenPath))
			{
				Account other_account = JsonConvert.DeserializeObject<Account>(TextFile.ReadAllText(tokenPath));
				// Keeps the saved server ids and tokens, but takes the newly protected name and
				// password.
				this.account = new Account(name, passWord, other_account.ServerIds, other_account.RefreshToken, other_account.AccessToken);
			}

			var account = JsonConvert.SerializeObject(this.account);
			TokenManager.WriteToken(tokenPath, account);
			// token.login records which user file is current.
			TokenManager.WriteToken(AccountManager.tokenPath, userName);
		}

		public void SaveToken(IUser user, string uri)
		{
			// The cast throws if the user is another IUser type.
			var u = (User)user;
			this.SaveToken(u.FullName, uri, u.ServerId, u.RefreshToken, u.AccessToken);
		}

		private void SaveToken(string userName, string uri,
						      Guid serverId, string refreshToken,
						      string accessToken)
		{
			var tokenPath = Path.Combine(LocalStore.Current.TokenOAuthFolder, userName);

			// Without an existing file nothing is written, so the credential overload must run
			// first.
			if (File.Exists(tokenPath))
			{
				Account account = JsonConvert.DeserializeObject<Account>(TextFile.ReadAllText(tokenPath));
				// Adds the uri entry or overwrites the server id already stored for it.
				account.ServerIds[uri] = serverId;
				// Prefers the protected credentials held in memory, and falls back to those in the
				// file.
				var a = JsonConvert.SerializeObject(new Account(this.account != null ? this.account.Name : account.Name,
					                                            this.account != null ? this.account.Password : account.Password,
					                                            account.ServerIds,
					                                            refreshToken,
					                                            accessToken));
				TokenManager.WriteToken(tokenPath, a);
			}
		}

		/// <summary>
		/// Recomputed on each read from the current LocalStore.
		/// </summary>
		private static string tokenPath
		{
			get
			{
				string path = Path.Combine(LocalStore.Current.TokenFolder, "token.login");
				return path;
			}
		}

		public IAccount Account
		{
			get
			{
				return this.account;
			}
		}

		#region Constants

		/// <summary>
		/// Selects which stored token TokenManager reads and initializes.
		/// </summary>
		private static AuthType authentication => AuthType.OAuthV1;

		#endregion Constants

		#region Fields

		private Account account;
		private string userName;

		#endregion Fields
	}
}
