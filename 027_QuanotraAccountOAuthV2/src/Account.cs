/*
 * Holds one OAuth account's name and token pair, which AccountManager serializes to JSON in a
 * per-user file; the password is always null and the server-id map starts empty.
 */
namespace Quanotra.Account.OAuthV2
{
	using Quanotra.Account.Model;
	using System;
	using System.Collections.Generic;

	public class Account : IAccount
	{
		public Account(string name, string refreshToken = null, string accessToken = null)
		{
			Name = name;
			RefreshToken = refreshToken;
			AccessToken = accessToken;
			Password = null;
			ServerIds = new Dictionary<string, Guid>();
		}

		public string Name { get; }

		public string Password { get; }

		public Dictionary<string, Guid> ServerIds { get; set; }

		public string RefreshToken { get; set; }

		public string AccessToken { get; set; }
	}
}
