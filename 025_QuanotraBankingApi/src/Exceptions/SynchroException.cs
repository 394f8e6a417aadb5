/*
 * Reports synchronisation failures as a BankingException in category "Synchro", with the Errors
 * member's name as code. WarningCode holds parallel Synchro-prefixed names, but the strings
 * differ: Unavailable gives "Unavailable", not "SynchroUnavailable".
 */
using System;
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.Api.Exceptions
{
    public class SynchroException : BankingException
    {
        public SynchroException(string message, Errors code, Exception innerException = null)
            : base(
                message,
                LayerInfo.Code,
                "Synchro",
                code.ToString(),
                innerException
            ) { }

        public enum Errors
        {
            CrbAlreadyAttached,
            Unavailable,
            NoMandate,
            LocalMandate,
            UnloggedAccount,
            FileMoved,
            UnknownError,
        }
    }
}
