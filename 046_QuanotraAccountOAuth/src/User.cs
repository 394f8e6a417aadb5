/*
 * Carries a full name with one server id and its tokens. SaveToken(IUser, uri) stores these under
 * that uri.
 */
using System;
using Quanotra.Account.Model;

namespace Quanotra.Account.OAuth
{
	public class User : IUser
	{
		public User (string fullName)
		{
			this.FullName = fullName;
		}

		public string FullName
		{
			get;
		}

		public Guid ServerId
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
