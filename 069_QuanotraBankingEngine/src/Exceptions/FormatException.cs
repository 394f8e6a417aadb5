/*
 * Format error for IBAN or BVR numbers; inside this namespace the unqualified name resolves to
 * this class rather than System.FormatException.
 */
using Quanotra.Banking.Base.Exceptions;
using System;

namespace Quanotra.Banking.Engine.Exceptions
{
    public class FormatException : BankingException
    {
        public enum Errors
        {
            InvalidIban,
            InvalidBvrNumber,
        }

        public FormatException(string message, Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, "Format", code.ToString(), innerException)
        {
        }
    }
}
