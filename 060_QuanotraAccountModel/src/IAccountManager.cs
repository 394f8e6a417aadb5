/*
 * Declares account setup, header building, user lookups, and saving or removing a token.
 */
namespace Quanotra.Account.Model
{
	public interface IAccountManager
	{
		public IAccount Account { get; }

		void InitializeAccount();

		IHeader GetHeaderValue();

		string GetUserName();

		string GetUserMail();

		void RemoveToken();

		void SaveToken(string userName, string password);

		void SaveToken(IUser user, string uri);
	}
}
