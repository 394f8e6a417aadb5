/*
 * Order exception with area "Order"; its single code, ArchiveNoCompletedPayments, reaches
 * BankingException as that member's name string.
 */
using Quanotra.Banking.Base.Exceptions;
using System;

namespace Quanotra.Banking.Engine.Exceptions
{
    public class OrderException : BankingException
    {
        public enum Errors
        {
            ArchiveNoCompletedPayments,
        }

        public OrderException(string message, Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, "Order", code.ToString(), innerException)
        {
        }
    }
}
