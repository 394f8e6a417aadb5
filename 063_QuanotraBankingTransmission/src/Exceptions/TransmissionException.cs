/*
 * A BankingException whose layer and source arguments are both the text Transmission, because
 * LayerInfo.Code is nameof(Transmission).
 */
using Quanotra.Banking.Base.Exceptions;
using System;

namespace Quanotra.Banking.Transmission.Exceptions
{
    public class TransmissionException : BankingException
    {
        public TransmissionException(string message, TransmissionException.Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, nameof(Transmission), code.ToString(), innerException) { }

        public enum Errors
        {
            MissingConnection,
            RequestExpired,
        }
    }
}
