/*
 * Like the other plain Exception subclasses here, it takes a message and an optional inner
 * exception but no error code.
 */
using System;

namespace Quanotra.Banking.Transmission.Exceptions
{
    public class UnauthorizedOperationException : Exception
    {
        public UnauthorizedOperationException(string message, Exception innerException = null)
            : base(message, innerException) { }
    }
}
