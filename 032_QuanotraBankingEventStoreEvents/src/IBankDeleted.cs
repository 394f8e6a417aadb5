/*
 * Event contract that identifies a bank by its Guid only, with no bank data.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IBankDeleted : IDomainEvent
	{
		Guid BankId { get; }
	}
}
