using System;
using Quanotra.Banking.Model.Ebics;

namespace Quanotra.Banking.EventStore.Events
{
	/// <summary>
	/// Event contract with an Ebics Guid, user, partner and host id strings, a letters object and a
	/// Validated flag.
	/// </summary>
	public interface IEbicsUserRestored : IDomainEvent
	{
		Guid EbicsId { get; }

		string UserId { get; }

		string PartnerId { get; }

		string HostId { get; }

		IEbicsLetters Letters { get; }
		
		bool Validated { get; }
	}
}
