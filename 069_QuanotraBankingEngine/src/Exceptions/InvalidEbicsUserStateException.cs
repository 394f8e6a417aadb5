/*
 * Plain exception for EBICS user state, carrying only a message and an optional inner exception.
 */
using System;

namespace Quanotra.Banking.Engine.Exceptions
{
    public class InvalidEbicsUserStateException : Exception
    {
        public InvalidEbicsUserStateException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
