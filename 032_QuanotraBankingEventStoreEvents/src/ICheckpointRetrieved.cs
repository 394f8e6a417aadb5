/*
 * Event contract that carries a model version and a temporary folder path string.
 */
using Quanotra.Banking.Model;

namespace Quanotra.Banking.EventStore.Events
{
	public interface ICheckpointRetrieved : IDomainEvent
	{
		ModelVersion ModelVersion { get; }

		string TempFolder { get; }
	}
}
