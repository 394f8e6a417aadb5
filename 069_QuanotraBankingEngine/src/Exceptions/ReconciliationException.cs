/*
 * Banking exception built the same way as the Bvr and payment exceptions, but with the category
 * "Reconciliation".
 */
using System;

namespace Quanotra.Banking.Engine.Exceptions
{
    public class ReconciliationException : Quanotra.Banking.Base.Exceptions.BankingException
    {
        public ReconciliationException(
            string message,
            Errors code,
            Exception innerException = null
        )
            : base(message, LayerInfo.Code, "Reconciliation", code.ToString(), innerException) { }

        public enum Errors
        {
            MissingTransaction
        }
    }
}
