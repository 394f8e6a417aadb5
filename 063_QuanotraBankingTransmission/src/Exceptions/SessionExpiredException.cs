/*
 * Derives straight from Exception with no code or layer; it holds only a message and a cause.
 */
using System;

namespace Quanotra.Banking.Transmission.Exceptions
{
    public class SessionExpiredException : Exception
    {
        public SessionExpiredException(string message, Exception innerException = null)
            : base(message, innerException) { }
    }
}
