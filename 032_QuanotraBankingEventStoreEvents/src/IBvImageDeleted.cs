/*
 * Event contract that identifies an image by a single string property named BvrId.
 */
namespace Quanotra.Banking.EventStore.Events
{
	public interface IBvImageDeleted : IDomainEvent
	{
		string BvrId { get; }
	}
}
