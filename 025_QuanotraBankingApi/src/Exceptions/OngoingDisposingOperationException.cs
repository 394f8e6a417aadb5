/*
 * A plain Exception with a message and an optional cause; it carries no layer, category or code.
 */
using System;

namespace Quanotra.Banking.Api.Exceptions
{
    public class OngoingDisposingOperationException : Exception
    {
        public OngoingDisposingOperationException(string message, Exception innerException = null)
            : base(message, innerException) { }
    }
}
