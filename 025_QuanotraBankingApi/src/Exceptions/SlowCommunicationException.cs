/*
 * A plain Exception with a message and an optional cause; it has no BankingException layer,
 * category or code.
 */
using System;

namespace Quanotra.Banking.Api.Exceptions
{
    public class SlowCommunicationException : Exception
    {
        public SlowCommunicationException(string message, Exception innerException = null)
            : base(message, innerException) { }
    }
}
