/*
 * EBICS exception; its one error, InvalidFile, reaches BankingException as the string
 * "InvalidFile", with area "Ebics" and the Engine layer code.
 */
using Quanotra.Banking.Base.Exceptions;
using System;

namespace Quanotra.Banking.Engine.Exceptions
{
    public class EbicsException : BankingException
    {
        public enum Errors
        {
            InvalidFile,
        };

        public EbicsException(string message, Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, "Ebics", code.ToString(), innerException)
        {
        }
    }
}
