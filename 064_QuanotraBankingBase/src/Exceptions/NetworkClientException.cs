/*
 * Exception type carrying a message and, optionally, the exception that caused it.
 */
namespace Quanotra.Banking.Base.Exceptions
{
    using System;

    public class NetworkClientException : Exception
    {
        /// <summary>
        /// Omitting innerException passes null, so the inner exception is left unset.
        /// </summary>
        public NetworkClientException(string message, Exception innerException = null)
            : base(message, innerException) {}
    }
}
