/*
 * Event contract that carries an array of string BvrIds, one per item.
 */
namespace Quanotra.Banking.EventStore.Events
{
	public interface IBvrsAcked : IDomainEvent
	{
		string[] BvrIds { get; }
	}
}
