/*
 * Defines an exception carrying a message and an optional wrapped cause.
 */
using System;

namespace Quanotra.Banking.Views.Exceptions
{
	public class AggregateOperationException : Exception
	{
		public AggregateOperationException(string message, Exception innerException = null)
			: base(message, innerException) { }
	}
}
