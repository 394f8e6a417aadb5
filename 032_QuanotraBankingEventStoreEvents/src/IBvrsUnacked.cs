/*
 * Has the same shape as IBvrsAcked: an array of string BvrIds.
 */
namespace Quanotra.Banking.EventStore.Events
{
	public interface IBvrsUnacked : IDomainEvent
	{
		string[] BvrIds { get; }
	}
}
