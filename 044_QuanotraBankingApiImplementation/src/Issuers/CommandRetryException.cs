/*
 * Exception signalling that a command must be retried, carrying the exception that caused the
 * retry.
 */
using System;

namespace Quanotra.Banking.Api.Implementation.Issuers
{
    internal class CommandRetryException : Exception
    {
        public CommandRetryException(Exception originalException)
        {
            this.OriginalException = originalException;
        }

        public Exception OriginalException { get; }
    }
}
