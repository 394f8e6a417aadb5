/*
 * Wraps an exception in OriginalException; no arguments reach the base constructor, so
 * InnerException stays null.
 */
using System;

namespace Quanotra.Banking.Api.Exceptions
{
    public class IssuerRetryingErrorException : Exception
    {
        public IssuerRetryingErrorException(Exception originalException)
        {
            this.OriginalException = originalException;
        }

        public Exception OriginalException { get; }
    }
}
