/*
 * Stores and reads OAuth tokens for the signed-in user. Each user has a JSON account file named
 * after the user under the OAuthV2 token folder, and token.login records the current user name.
 * SaveToken(userName, password) must run before SaveToken(IUser, uri), because the latter only
 * rewrites a file that already exists. GetHeaderValue deserializes the JSON that
 * TokenManager.GetToken returns.
 */
namespace Quanotra.Account.OAuthV2
{
	using Quanotra.Account.Common;
	using Quanotra.Account.Model;
	using Quanotra.Configuration.Model;
	using Quanotra.Sync.Storage;
	using Quanotra.Utility;
	using Newtonsoft.Json;
	using System;
	using System.IO;

	public class AccountManager : IAccountManager
	{
		public void InitializeAccount()
		{
			// Call the account init that return the account as OAuth Account
			this.account = TokenManager.InitializeAccount<Account>(AccountManager.authentication);
		}

		public IHeader GetHeaderValue()
		{
			// Re-reads the stored account JSON on every call instead of using this.account.
			var account = JsonConvert.DeserializeObject<Account>(TokenManager.GetToken(AccountManager.authentication));

			var refreshToken = account.RefreshToken;
			var accessToken = account.AccessToken;
			var userName = this.userName;
			// With no name cached by SaveToken, this falls back to GetUserName, which also
			// replaces this.account as a side effect.
			if (string.IsNullOrEmpty(userName))
			{
				userName = GetUserName();
			}

			// The password is set only by SaveToken(userName, password); otherwise the credential
			// carries a null password.
			return new Header(refreshToken, accessToken, (userName, this.password));
		}

		public string GetUserName()
		{
			if (!string.IsNullOrEmpty(this.userName))
			{
				return this.userName;
			}

			// No cached name, so the account is reloaded through TokenManager, replacing
			// this.account, and its Name is used.
			this.account = TokenManager.InitializeAccount<Account>(AccountManager.authentication);
			return this.account.Name;
		}

		public string GetUserMail()
		{
			return GetUserName();
		}

		public void RemoveToken()
		{
			try
			{
				var userName = GetUserName();
				// Clears the tokens in the user's file first, only if that file exists, then has
				// TokenManager remove its token. Any exception in either step is swallowed, so a
				// failed removal goes unnoticed.
				this.SaveToken(userName, null, null);
				TokenManager.RemoveToken();
			}
			catch (Exception)
			{
			}
		}

		public void SaveToken(string userName, string password)
		{
			this.userName = userName;
			this.password = password;

			var accountPath = Path.Combine(LocalStore.Current.TokenOAuthV2Folder, userName);

			this.account = new Account(userName);
			// Tokens already stored for this user are carried into the fresh Account, so saving
			// the password again does not drop them.
			if (File.Exists(accountPath))
			{
				var tempAccount = JsonConvert.DeserializeObject<Account>(TextFile.ReadAllText(accountPath));
				this.account = new Account(userName, tempAccount.RefreshToken, tempAccount.AccessToken);
			}
			var data = JsonConvert.SerializeObject(this.account);

			TokenManager.WriteToken(accountPath, data);
			// token.login holds only the user name, marking which account file is current.
			TokenManager.WriteToken(AccountManager.tokenPath, userName);
		}

		public void SaveToken(IUser user, string uri)
		{
			// Throws InvalidCastException for any IUser other than this namespace's User.
			var oAuthUser = (User)user;
			this.SaveToken(oAuthUser.FullName, oAuthUser.RefreshToken, oAuthUser.AccessToken);
		}

		public IAccount Account => this.account;

		private void SaveToken(string userName, string refreshToken, string accessToken)
		{
			var accountPath = Path.Combine(LocalStore.Current.TokenOAuthV2Folder, userName);
			// Writes only when the account file already exists, so tokens for a user never saved
			// through SaveToken(userName, password) are dropped.
			if (File.Exists(accountPath))
			{
				var data = JsonConvert.SerializeObject(new Account(userName, refreshToken, accessToken));
				TokenManager.WriteToken(accountPath, data);
			}
		}

		private Account account;

		private string userName;

		private string password;

		private static string tokenPath => Path.Combine(LocalStore.Current.TokenFolder, "token.login");

		private static AuthType authentication => AuthType.OAuthV2;
	}
}
