namespace Quanotra.Account.Model
{
	/// <summary>
	/// The values an auth scheme sends with each request.
	/// </summary>
	public interface IHeader
	{
	}
}
