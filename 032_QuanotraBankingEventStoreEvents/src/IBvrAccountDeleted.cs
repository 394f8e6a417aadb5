/*
 * Event contract that identifies an account by its Guid only.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IBvrAccountDeleted : IDomainEvent
	{
		Guid AccountId { get; }
	}
}
