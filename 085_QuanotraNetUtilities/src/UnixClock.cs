using System;

namespace Quanotra.Net.Utilities;

/// <summary>
/// The system clock, in UTC.
/// </summary>
public sealed class UnixClock : IUnixClock
{
    public static readonly UnixClock Instance = new UnixClock();

    public UnixSeconds Now => new UnixSeconds(DateTimeOffset.UtcNow);
}
