/*
 * Holds the contract type chosen for a set of login credentials, fixed at construction and only
 * read afterwards.
 */
using System;

using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Login;

namespace Quanotra.Banking.Transmission.Implementation.Login
{
	internal class LoginCredentials : ILoginCredentials
	{
		public LoginCredentials(ContractType type)
		{
			this.Type = type;
		}


		public ContractType Type { get; }
	}
}
