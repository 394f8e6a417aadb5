/*
 * Plain exception type carrying a message and an optional inner exception.
 */
using System;

namespace Quanotra.Banking.Infrastructure.Exceptions;

public class DataRepareException : Exception
{
    public DataRepareException(string message, Exception innerException = null)
        : base(message, innerException) { }
}
