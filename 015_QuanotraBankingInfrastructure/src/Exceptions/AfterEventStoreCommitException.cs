/*
 * Exception for a failure raised after the event store commit, with an optional inner cause.
 */
using System;

namespace Quanotra.Banking.Infrastructure.Exceptions;

public class AfterEventStoreCommitException : Exception
{
    public AfterEventStoreCommitException(string message, Exception innerException = null)
        : base(message, innerException) { }
}
