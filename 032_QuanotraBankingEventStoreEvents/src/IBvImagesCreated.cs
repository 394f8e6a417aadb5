/*
 * Event contract that carries images as pairs of a string and raw byte content.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IBvImagesCreated : IDomainEvent
	{
		Tuple<string, byte[]>[] Images { get; }
	}
}
