using System;

namespace Quanotra.Net.Utilities.Exceptions;

/// <summary>
/// The requested item does not exist.
/// </summary>
public sealed class NotFoundException : Exception
{
    public NotFoundException(string message) : base(message)
    {
    }
}
