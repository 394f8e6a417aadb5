/*
 * Event contract that carries only a ModelVersion, unlike ICheckpointRetrieved, which adds a
 * folder.
 */
using Quanotra.Banking.Model;

namespace Quanotra.Banking.EventStore.Events
{
	public interface ICheckpointTaken : IDomainEvent
	{
		ModelVersion ModelVersion { get; }
	}
}
