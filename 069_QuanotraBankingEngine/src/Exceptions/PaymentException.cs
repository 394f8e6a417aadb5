/*
 * Banking exception for payment errors, whose constructor passes LayerInfo.Code, the category
 * "Payment" and the error's name to the base class.
 */
using System;

namespace Quanotra.Banking.Engine.Exceptions
{
    public class PaymentException : Quanotra.Banking.Base.Exceptions.BankingException
    {
        /// <summary>
        /// innerException defaults to null, so a payment error can be raised without wrapping a
        /// cause.
        /// </summary>
        public PaymentException(string message, Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, "Payment", code.ToString(), innerException) { }

        public enum Errors
        {
            MissingPayment,
            LinkedToOrder,
            MissingIbanAccount
        }
    }
}
