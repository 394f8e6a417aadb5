/*
 * Event contract that carries only string BvrIds, with the same shape as IBvrsRemoved.
 */
namespace Quanotra.Banking.EventStore.Events
{
	public interface IBvrsDeleted : IDomainEvent
	{
		string[] BvrIds { get; }
	}
}
