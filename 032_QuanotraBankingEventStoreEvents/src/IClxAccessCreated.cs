/*
 * Event contract that identifies an access by Guid and adds client id and contract number strings.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IClxAccessCreated : IDomainEvent
	{
		Guid AccessId { get; }

		string ClientId { get; }

		string ContractNumber { get; }
	}
}
