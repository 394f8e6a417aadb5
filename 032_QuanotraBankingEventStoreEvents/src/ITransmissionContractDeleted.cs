/*
 * Event contract that names the deleted transmission contract only by its Guid.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface ITransmissionContractDeleted : IDomainEvent
	{
		Guid						ContractId
		{
			get;
		}
	}
}
