/*
 * Event contract that carries the whole IIbanAccount object.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IIbanAccountCreated : IDomainEvent
	{
		IIbanAccount Account { get; }
	}
}
