/*
 * Event contract that carries string BvrIds, with the same shape as IBvrsRemoved.
 */
namespace Quanotra.Banking.EventStore.Events
{
	public interface IBvrsRestored : IDomainEvent
	{
		string[] BvrIds { get; }
	}
}
