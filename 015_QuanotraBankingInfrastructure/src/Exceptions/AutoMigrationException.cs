/*
 * Exception for a failed automatic migration, carrying an optional inner cause.
 */
using System;

namespace Quanotra.Banking.Infrastructure.Exceptions;

public class AutoMigrationException : Exception
{
    public AutoMigrationException(string message, Exception innerException = null)
        : base(message, innerException) { }
}
