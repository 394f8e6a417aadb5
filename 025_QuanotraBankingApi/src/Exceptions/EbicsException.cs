/*
 * Reports Ebics failures as a BankingException in category "Ebics"; the code string is the Errors
 * member's name, either "UserAlreadyExists" or "MissingBank", and the inner exception is optional.
 */
using System;
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.Api.Exceptions
{
    public class EbicsException : BankingException
    {
        public EbicsException(string message, Errors code, Exception innerException = null)
            : base(
                message,
                LayerInfo.Code,
                "Ebics",
                code.ToString(),
                innerException
            ) { }

        public enum Errors
        {
            UserAlreadyExists,
            MissingBank,
        }
    }
}
