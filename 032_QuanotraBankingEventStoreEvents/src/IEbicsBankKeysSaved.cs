/*
 * Event contract with an Ebics Guid and two key byte arrays, each paired with its own digest.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IEbicsBankKeysSaved : IDomainEvent
	{
		Guid EbicsId { get; }

		byte[] E002Key { get; }

		byte[] E002Digest { get; }

		byte[] X002Key { get; }

		byte[] X002Digest { get; }
	}
}
