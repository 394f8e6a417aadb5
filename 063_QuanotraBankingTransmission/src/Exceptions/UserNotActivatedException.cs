/*
 * Carries only a message and an optional cause, unlike the coded BankingException subclasses.
 */
using System;

namespace Quanotra.Banking.Transmission.Exceptions
{
    public class UserNotActivatedException : Exception
    {
        public UserNotActivatedException(string message, Exception innerException = null)
            : base(message, innerException) { }
    }
}
