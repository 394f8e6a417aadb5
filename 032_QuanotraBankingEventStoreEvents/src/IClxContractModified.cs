/*
 * Event contract with a contract Guid and a nullable Desactivated flag.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IClxContractModified : IDomainEvent
	{
		Guid ContractId { get; }

		bool? Desactivated { get; }
	}
}
