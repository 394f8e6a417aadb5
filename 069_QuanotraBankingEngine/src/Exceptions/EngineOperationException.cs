/*
 * Plain exception carrying a message and an optional inner exception, without BankingException's
 * layer or error codes.
 */
using System;

namespace Quanotra.Banking.Engine.Exceptions
{
    public class EngineOperationException : Exception
    {
        public EngineOperationException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
