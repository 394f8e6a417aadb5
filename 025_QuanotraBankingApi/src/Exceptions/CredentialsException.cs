/*
 * Signals credential failures as a banking exception, passing the layer code, the fixed category
 * "Credentials" and the chosen error's name to the base exception.
 */
using System;

namespace Quanotra.Banking.Api.Exceptions
{
    public class CredentialsException : Quanotra.Banking.Base.Exceptions.BankingException
    {
        public CredentialsException(string message, CredentialsException.Errors code, Exception innerException = null) : base(message, LayerInfo.Code, "Credentials", code.ToString(), innerException)
        {
        }

        /// <summary>
        /// The constructor passes a member's name as the code string; for example, MissingUserId
        /// becomes "MissingUserId".
        /// </summary>
        public enum Errors
        {
            MissingEFinanceNumber,
            MissingPartnerId,
            MissingUserId,
        }
    }
}
