/*
 * Restore failure tagged with the layer code, the "Restore" category and one of four Errors codes.
 * The code is passed as its member name, such as "CorruptedArchive".
 */
using System;
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.Infrastructure.Exceptions;

public class RestoreException : BankingException
{
    public RestoreException(string message, Errors code, Exception innerException = null)
        : base(message, LayerInfo.Code, "Restore", code.ToString(), innerException)
    { }

    public enum Errors
    {
        EmptySave,
        CorruptedArchive,
        UnsupportedArchiveVersion,
        UnknownError
    }
}
