/*
 * Starts full garbage collections in the background, either once on request or on a timer while an
 * observable runs. CombineWithMemoryRelease merges the source with a tick stream whose only effect
 * is to start a collection. Each value is tagged by whether it came from the source, and tick
 * values are filtered out.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Base.Extensions
{
    public static class MemoryExtensions
    {
        public static IObservable<T> CombineWithMemoryRelease<T>(this IObservable<T> source, Action<Exception> onException, int memoryReleaseInterval = 5000)
        {
            return source
                .Select(progress => Tuple.Create(progress, true))
                .MergeUntilAnyCompletes(
                    RxExtensions.Ticks(0, memoryReleaseInterval).Do(tick => ForceMemoryReleaseAsync(onException, 0)).Select(tick => Tuple.Create(default(T), false))
                    )
                .Where(tuple => tuple.Item2)
                .Select(tuple => tuple.Item1)
                ;
        }

        /// <summary>
        /// Returns at once, because the work runs on the thread pool and sleeps delay milliseconds
        /// first. The second Collect reclaims objects released by the finalizers that just ran.
        /// </summary>
        public static void ForceMemoryReleaseAsync(Action<Exception> onException, int delay = 10000)
        {
            Task.Run(() =>
            {
                try
                {
                    if (delay > 0)
                    {
                        Thread.Sleep(delay);
                    }
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
                catch (Exception e)
                {
                    // If the handler itself throws, the original exception goes to Trace instead.
                    try
                    {
                        onException(e);
                    }
                    catch (Exception)
                    {
                        System.Diagnostics.Trace.WriteLine(e.GetFullMessage());
                    }
                }
            });
        }
    }
}
