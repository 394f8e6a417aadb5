/*
 * Exception that IsDataAlreadyAccessed treats as data already in use elsewhere.
 */
using System;

namespace Quanotra.Banking.Infrastructure.Exceptions;

public class IssuerLockedException : Exception
{
    public IssuerLockedException(string message, Exception innerException = null)
        : base(message, innerException) { }
}
