/*
 * Base contract that every event interface here extends: a type name, a creation date and an
 * integer version.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{

	public interface IDomainEvent
	{
		string Type { get; }

		DateTime CreationDate { get; }

		int Version { get; }
	}
}
