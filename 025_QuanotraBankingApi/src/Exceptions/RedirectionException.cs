/*
 * Reports redirection failures as a BankingException in category "Redirection"; its code is
 * "SlowCommunication" or "UnknownError", and it is distinct from SlowCommunicationException, which
 * has no code.
 */
using System;
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.Api.Exceptions
{
    public class RedirectionException : BankingException
    {
        public RedirectionException(string message, Errors code, Exception innerException = null)
            : base(
                message,
                LayerInfo.Code,
                "Redirection",
                code.ToString(),
                innerException
            ) { }

        public enum Errors
        {
            SlowCommunication,
            UnknownError,
        }
    }
}
