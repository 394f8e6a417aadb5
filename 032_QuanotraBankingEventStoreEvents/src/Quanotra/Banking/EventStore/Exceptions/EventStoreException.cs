/*
 * Banking exception for event store failures. It passes the message, LayerInfo.Code, the
 * "EventStore" category, the error code's name such as "Corrupted", and any inner exception to
 * BankingException.
 */
using System;
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.EventStore.Exceptions
{
	public class EventStoreException : BankingException
	{
		public enum Errors
		{
			Corrupted,
			UnsupportedEvent,
		}

		public EventStoreException(string message, Errors code, Exception innerException = null) : 
			base(message, LayerInfo.Code, "EventStore", code.ToString(), innerException)
		{

		}

	}
}
