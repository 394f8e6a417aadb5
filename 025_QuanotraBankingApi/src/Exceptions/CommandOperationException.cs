/*
 * Reports failures while running a command as a BankingException in category "CommandOperation",
 * with layer LayerInfo.Code and the Errors member's name as code, for example "CommandCanceled";
 * innerException defaults to null, so the cause is optional.
 */
using System;
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.Api.Exceptions
{
    public class CommandOperationException : BankingException
    {
        public CommandOperationException(
            string message,
            Errors code,
            Exception innerException = null
        )
            : base(
                message,
                LayerInfo.Code,
                "CommandOperation",
                code.ToString(),
                innerException
            ) { }

        public enum Errors
        {
            DataPathMissmatch,
            CommandIgnored,
            CommandCanceled,
            TestError,
        }
    }
}
