/*
 * Event contract that carries string BvrIds, with the same shape as IBvrsDeleted and
 * IBvrsRestored.
 */
namespace Quanotra.Banking.EventStore.Events
{
	public interface IBvrsRemoved : IDomainEvent
	{
		string[] BvrIds { get; }
	}
}
