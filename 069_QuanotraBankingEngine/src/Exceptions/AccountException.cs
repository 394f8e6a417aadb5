/*
 * Exception for account rules; the constructor passes the Engine layer code, the area "Account"
 * and the enum member's name as the error code to BankingException.
 */
using System;
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.Engine.Exceptions
{
    public class AccountException : BankingException
    {
        public enum Errors
        {
            LinkedToOrder,
            LinkedToPayment,
            MultipleIdenticalIbanAccounts,
            MultipleIdenticalBvrAccounts,
        }

        public AccountException(string message, Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, "Account", code.ToString(), innerException)
        {
        }
    }
}
