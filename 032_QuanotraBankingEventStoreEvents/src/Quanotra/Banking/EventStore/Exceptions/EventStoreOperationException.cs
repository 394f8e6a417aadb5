/*
 * Plain Exception subclass with an optional inner exception; it does not derive from
 * BankingException.
 */
using System;

namespace Quanotra.Banking.EventStore.Exceptions
{
	public class EventStoreOperationException : Exception
	{
		public EventStoreOperationException(string message, Exception innerException = null) : base(message, innerException)
		{
		}
	}
}
