/*
 * Event contract that identifies an IBAN account by its Guid only.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IIbanAccountDeleted : IDomainEvent
	{
		Guid AccountId { get; }
	}
}
