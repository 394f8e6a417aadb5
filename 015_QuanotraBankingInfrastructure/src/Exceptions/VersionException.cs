/*
 * Store version failure tagged with the layer code, the "Version" category and an Errors name:
 * "UnsupportedStoreVersion" or "OldStoreVersion".
 */
using System;
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.Infrastructure.Exceptions;

public class VersionException : BankingException
{
    public VersionException(string message, Errors code, Exception innerException = null)
        : base(message, LayerInfo.Code, "Version", code.ToString(), innerException)
    { }

    public enum Errors
    {
        UnsupportedStoreVersion,
        OldStoreVersion
    }
}
