/*
 * Immutable result of GetHeaderValue, holding the server id map, both tokens and the Base64 JSON
 * credential. The constructor sets every value once.
 */
using System;
using System.Collections.Generic;
using Quanotra.Account.Model;

namespace Quanotra.Account.OAuth
{
	public class Header : IHeader
	{
		public Header(Dictionary<string, Guid> serverIds, string refreshToken,
			          string accessToken, string credential)
		{
			this.ServerIds = serverIds;
			this.RefreshToken = refreshToken;
			this.AccessToken = accessToken;
			this.Credential = credential;
		}

		public Dictionary<string, Guid> ServerIds
		{
			get;
		}

		public string RefreshToken
		{
			get;
		}

		public string Credential
		{
			get;
		}

		public string AccessToken
		{
			get;
		}
	}
}
