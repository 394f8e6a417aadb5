/*
 * Exposes an account's name, password and a string-to-Guid map, all through getters.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Account.Model
{
	public interface IAccount
	{
		public string Name { get; }
		public string Password { get; }
		public Dictionary<string, Guid> ServerIds { get; }
	}
}
