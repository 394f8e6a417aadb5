/*
 * A plain Exception with a message and an optional cause; it does not derive from
 * BankingException, so it has no code.
 */
using System;

namespace Quanotra.Banking.Api.Exceptions
{
    public class StoreSynchronizationException : Exception
    {
        public StoreSynchronizationException(string message, Exception innerException = null)
            : base(message, innerException) { }
    }
}
