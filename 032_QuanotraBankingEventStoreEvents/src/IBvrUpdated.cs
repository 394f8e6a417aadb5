/*
 * Event contract that carries a string BvrId, a client number, a creditor party and a V11Line
 * string.
 */
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IBvrUpdated : IDomainEvent
	{
		string BvrId { get; }
		string ClientBvrNumber { get; }
		IParty Creditor { get; }
		string V11Line { get; }
	}
}
