/*
 * Event contract with an Ebics Guid, the user, partner and bank objects, and a date.
 */
using System;
using Quanotra.Banking.Model.Ebics;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IEbicsUserCreated : IDomainEvent
	{
		Guid EbicsId { get; }

		IEbicsUser User { get; }

		IEbicsPartner Partner { get; }

		IEbicsBank Bank { get; }

		DateTime Date { get; }
	}
}
