/*
 * Event contract carrying a contract Guid and a flag for whether a password is stored.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface ITransmissionContractUpdated : IDomainEvent
	{
		Guid						ContractId
		{
			get;
		}
		
		bool						IsPasswordStored
		{
			get;
		}
	}
}
