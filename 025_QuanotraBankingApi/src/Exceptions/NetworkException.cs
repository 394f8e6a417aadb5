/*
 * Reports network failures as a BankingException in category "Network" with layer LayerInfo.Code;
 * the Errors member's name becomes the code, so MissingConnection yields "MissingConnection", and
 * both PayServer codes pass through the same way.
 */
using System;
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.Api.Exceptions
{
    public class NetworkException : BankingException
    {
        public NetworkException(string message, Errors code, Exception innerException = null)
            : base(
                message,
                LayerInfo.Code,
                "Network",
                code.ToString(),
                innerException
            ) { }

        public enum Errors
        {
            MissingConnection,
            PayServerInternalError,
            PayServerUnsupportedBankFormatVersion,
        }
    }
}
