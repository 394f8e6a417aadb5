/*
 * Event contract carrying a whole ITransmissionContract object through one getter.
 */
using Quanotra.Banking.Model.Account;


namespace Quanotra.Banking.EventStore.Events
{
	public interface ITransmissionContractCreated : IDomainEvent
	{
		ITransmissionContract		Contract
		{
			get;
		}
	}
}
