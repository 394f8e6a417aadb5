/*
 * Defines a BankingException tagged with a fixed text and an Errors member name.
 */
using Quanotra.Banking.Base.Exceptions;
using System;

namespace Quanotra.Banking.Transmission.Exceptions
{
    public class EFinanceException : BankingException
    {
        /// <summary>
        /// Uses the literal EFinance instead of a nameof expression, so renaming the class leaves
        /// that text unchanged.
        /// </summary>
        public EFinanceException(string message, EFinanceException.Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, "EFinance", code.ToString(), innerException) { }

        public enum Errors
        {
            StatusCodeNotFound,
            InvalidStatusCode,
            ServiceBlocked,
            UnsupportedStatusCode,
            CommunicationError,
            UnauthorizedUser,
        }
    }
}
