/*
 * A plain Exception, unlike RedirectionException, which carries a BankingException category and
 * code.
 */
using System;

namespace Quanotra.Banking.Api.Exceptions
{
    public class RedirectionErrorException : Exception
    {
        public RedirectionErrorException(string message, Exception innerException = null)
            : base(message, innerException) { }
    }
}
