/*
 * Event contract that carries an Ebics Guid and the key store as raw bytes.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IEbicsKeyStoreSaved : IDomainEvent
	{
		Guid EbicsId { get; }

		byte[] Store { get; }
	}
}
