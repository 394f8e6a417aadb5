using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Net.Utilities;

/// <summary>
/// Schedules deferred work against a Unix-derived timeline. Implementations should ensure
/// asynchronous scheduling semantics and support delayed execution defined in Unix seconds.
/// </summary>
public interface IWorkScheduler : IAsyncDisposable
{
    /// <summary>
    /// Registers a work item that must be executed once the provided Unix timestamp elapses.
    /// </summary>
    void Schedule(UnixSeconds time, Func<CancellationToken, Task> work, Guid workId);

    /// <summary>
    /// Schedules valuation postponement in the requested amount of seconds.
    /// </summary>
    /// <param name="seconds">The amount of seconds to postpone.</param>
    /// <returns>The execution time.</returns>
    UnixSeconds PostponeSeconds(int seconds);

    /// <summary>
    /// Schedules work using an empty identifier when none is required by the caller.
    /// </summary>
    public void Schedule(UnixSeconds time, Func<CancellationToken, Task> work) =>
        this.Schedule(time, work, Guid.Empty);
}
