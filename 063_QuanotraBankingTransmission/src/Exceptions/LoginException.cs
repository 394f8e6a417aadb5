/*
 * A plain Exception subclass, outside BankingException, taking a message and an optional inner
 * exception.
 */
using System;

namespace Quanotra.Banking.Transmission.Exceptions
{
    public class LoginException : Exception
    {
        public LoginException(string message, Exception innerException = null)
            : base(message, innerException) { }
    }
}
