/*
 * Carries a name and tokens into AccountManager.SaveToken(IUser, uri), which uses FullName as the
 * user name.
 */
namespace Quanotra.Account.OAuthV2
{
	using Quanotra.Account.Model;
	public class User : IUser
	{
		public User(string fullName)
		{
			FullName = fullName;
		}

		public string FullName { get; }

		public string RefreshToken { get; set; }

		public string AccessToken { get; set; }
	}
}
