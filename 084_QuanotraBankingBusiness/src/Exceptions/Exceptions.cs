/*
 * Defines the business layer's exception types. All but QRBillException extend Exception directly
 * and only forward a message and an optional inner exception. None of them add fields, so catch
 * blocks can tell them apart only by type and message.
 */
using Quanotra.Banking.Base.Exceptions;
using System;

namespace Quanotra.Banking.Business.Exceptions
{
    public class MaximumTransmissionsException : Exception
    {
        public MaximumTransmissionsException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public class PaymentGenerationException : Exception
    {
        public PaymentGenerationException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public class ProcessingException : Exception
    {
        public ProcessingException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public class QRBillException : BankingException
    {

        /// <summary>
        /// The member name, not its number, becomes the error code string.
        /// </summary>
        public enum Errors
        {
            InvalidTVA,
            InvalidCreditorQRIban,
            InvalidCreditorIban
        }

        /// <summary>
        /// Passes LayerInfo.Code, the fixed string "QRBill" and code.ToString() to
        /// BankingException, so renaming a member such as InvalidTVA changes the code that callers
        /// receive.
        /// </summary>
        public QRBillException(string message, Errors code, Exception innerException = null) : base(message, LayerInfo.Code, "QRBill", code.ToString(), innerException)
        {

        }
    }

    public class QRGenerationException : Exception
    {
        public QRGenerationException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public class ValidationException : Exception
    {
        public ValidationException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public class XmlValidationException : Exception
    {
        public XmlValidationException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
