/*
 * Immutable snapshot of the refresh token, access token and (id, password) credential that
 * GetHeaderValue builds on each call.
 */
namespace Quanotra.Account.OAuthV2
{
	using Quanotra.Account.Model;

	public class Header : IHeader
	{
		public Header(string refreshToken, string accessToken, (string, string) credential)
		{
			RefreshToken = refreshToken;
			AccessToken = accessToken;
			Credential = credential;
		}

		public string RefreshToken { get; }

		public (string id, string password) Credential { get; }

		public string AccessToken { get; }
	}
}
