/*
 * Reports account failures as a BankingException with layer LayerInfo.Code, category "Account" and
 * the Errors member's name as its code, so InvalidIban gives "InvalidIban"; renaming a member
 * changes that string.
 */
using System;
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.Api.Exceptions
{
    public class AccountException : BankingException
    {
        public AccountException(string message, Errors code, Exception innerException = null)
            : base(
                message,
                LayerInfo.Code,
                "Account",
                code.ToString(),
                innerException
            ) { }

        public enum Errors
        {
            LinkedToOrder,
            LinkedToPayment,
            InvalidIban,
        }
    }
}
