/*
 * Abstract base for session listeners: it stores the contract type given at construction and
 * leaves asynchronous disposal to each subclass.
 */
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Login;

using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Implementation.Login
{
	internal abstract class SessionListener : ISessionListener
	{
		public SessionListener(ContractType type)
		{
			this.Type = type;
		}


		public ContractType Type { get; }


		public abstract Task DisposeAsync();
	}
}
