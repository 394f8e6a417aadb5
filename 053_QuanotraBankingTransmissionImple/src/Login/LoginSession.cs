/*
 * Holds the contract type of a login session, set once in the constructor and only read
 * afterwards.
 */
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Login;

namespace Quanotra.Banking.Transmission.Implementation.Login
{
	internal class LoginSession : ILoginSession
	{
		public LoginSession(ContractType type)
		{
			this.Type = type;
		}


		public ContractType Type { get; }
	}
}
