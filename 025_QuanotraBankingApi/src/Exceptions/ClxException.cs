/*
 * Reports Clx failures as a BankingException in category "Clx"; its single code,
 * AccessAlreadyExists, reaches the base as that name through code.ToString().
 */
using System;
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.Api.Exceptions
{
    public class ClxException : BankingException
    {
        public ClxException(string message, Errors code, Exception innerException = null)
            : base(
                message,
                LayerInfo.Code,
                "Clx",
                code.ToString(),
                innerException
            ) { }

        public enum Errors
        {
            AccessAlreadyExists,
        }
    }
}
