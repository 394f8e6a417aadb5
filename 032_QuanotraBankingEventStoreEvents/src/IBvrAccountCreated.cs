/*
 * Event contract that carries the whole account object of type IBvrAccount.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IBvrAccountCreated : IDomainEvent
    {
		IBvrAccount Account { get; }
    }
}
