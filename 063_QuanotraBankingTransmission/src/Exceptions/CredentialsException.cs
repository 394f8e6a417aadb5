/*
 * Raises credential errors by passing the base exception the layer code, the fixed category
 * "Credentials" and the name of the enum member as its error code.
 */
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.Transmission.Exceptions
{
    public class CredentialsException : BankingException
    {
        /// <summary>
        /// Example: Errors.MissingPassword reaches the base as the string "MissingPassword".
        /// </summary>
        public CredentialsException(string message, CredentialsException.Errors code,System.Exception innerException = null)
            : base(message,LayerInfo.Code, "Credentials", code.ToString(), innerException)
        {

        }
        public enum Errors
        {
            MissingPassword,
        }
    }
}
