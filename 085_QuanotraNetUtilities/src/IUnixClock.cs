using System;

namespace Quanotra.Net.Utilities;

/// <summary>
/// Clock abstraction, so expiry checks can be driven by a fixed time in tests.
/// </summary>
public interface IUnixClock
{
    /// <summary>
    /// Obtains the current time expressed as Unix seconds.
    /// </summary>
    UnixSeconds Now { get; }

    /// <summary>
    /// Projects <see cref="Now"/> onto a <see cref="DateOnly"/> instance.
    /// </summary>
    public DateOnly Today => this.Now.ToDateOnly();

    public UnixSeconds Since(TimeSpan span) => this.Now - span;

    public UnixSeconds SinceSeconds(int seconds) => this.Since(TimeSpan.FromSeconds(seconds));
}
