namespace Quanotra.Configuration.Model
{
	/// <summary>
	/// How the client signs in: no account, account name and password (Libcreact), OAuth tokens
	/// with server ids (OAuthV1) or OAuth V2 tokens checked against the server's key.
	/// </summary>
	public enum AuthType
	{
		None,
		Libcreact,
		OAuthV1,
		OAuthV2,
	}
}
