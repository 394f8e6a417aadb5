/*
 * Banking exception whose constructor tags every error with LayerInfo.Code, the category "Bvr" and
 * the error's enum name.
 */
using System;

namespace Quanotra.Banking.Engine.Exceptions
{
    public class BvrException : Quanotra.Banking.Base.Exceptions.BankingException
    {
        /// <summary>
        /// The enum value is passed on as text, so Errors.MissingBvr becomes the code string
        /// "MissingBvr".
        /// </summary>
        public BvrException(string message, Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, "Bvr", code.ToString(), innerException) { }

        public enum Errors
        {
            MissingBvr
        }
    }
}
