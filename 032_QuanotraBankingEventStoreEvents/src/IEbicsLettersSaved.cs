/*
 * Event contract that pairs an Ebics Guid with its letters object.
 */
using System;
using Quanotra.Banking.Model.Ebics;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IEbicsLettersSaved : IDomainEvent
	{
		Guid EbicsId { get; }

		IEbicsLetters Letters { get; }
	}
}
