/*
 * Holds a user name, password, a map from string keys to server GUIDs, and refresh and access
 * tokens. AccountManager serializes it to JSON token files, storing name and password as
 * Protector.Protect output.
 */
using System;
using System.Collections.Generic;
using Quanotra.Account.Model;

namespace Quanotra.Account.OAuth
{
	public class Account : IAccount
	{
		public Account(string name,
					   string password,
					   Dictionary<string, Guid> guidTokens = null,
					   string refreshToken = null,
					   string accessToken = null)
		{
			this.Name = name;
			this.Password = password;
			// May stay null when the caller omits the map.
			this.ServerIds = guidTokens;
			this.RefreshToken = refreshToken;
			this.AccessToken = accessToken;
		}

		public string Name
		{
			get;
		}

		public string Password
		{
			get;
		}

		public Dictionary<string, Guid> ServerIds
		{
			get;
			set;
		}

		public string RefreshToken
		{
			get;
			set;
		}

		public string AccessToken
		{
			get;
			set;
		}
	}
}
