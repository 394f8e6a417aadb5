namespace Quanotra.Account.Model
{
	/// <summary>
	/// A signed-in user as each auth scheme's server describes it.
	/// </summary>
	public interface IUser
	{
	}
}
