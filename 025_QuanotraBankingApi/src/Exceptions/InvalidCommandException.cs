/*
 * Plain exception whose message and optional inner exception pass straight to System.Exception.
 */
using System;

namespace Quanotra.Banking.Api.Exceptions
{
    public class InvalidCommandException : Exception
    {
        public InvalidCommandException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
