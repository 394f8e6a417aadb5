/*
 * Wraps a named machine-wide mutex: Lock blocks until owned and returns a releasing handle,
 * IsLocked probes without keeping ownership, and WaitLocked repeats that probe until some holder
 * appears.
 */
using System;
using System.Threading;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Alririo.Threading {
    public class GlobalMutex : IDisposable {
        private readonly Mutex mutex;

        public GlobalMutex (string name, out bool mutexCreated)
        {
            // Slashes become underscores, and the Global\ prefix puts the name in the machine-wide
            // namespace.
            this.mutex = new Mutex (false, $"Global\\{name.Replace ('/', '_')}", out mutexCreated);
        }

        public IDisposable Lock ()
        {
            this.mutex.WaitOne ();
            // ReleaseMutex must run on the thread that called Lock.
            return Disposable.Create (this.mutex.ReleaseMutex);
        }

        public bool IsLocked ()
        {
            var mutexLocked = this.mutex.WaitOne (TimeSpan.Zero);
            if (mutexLocked) this.mutex.ReleaseMutex ();
            // Succeeding at zero timeout means it was free, so ownership is handed straight back.
            return !mutexLocked;
        }

        public bool WaitLocked () => this.WaitLocked (
            timeout: default(TimeSpan?),
            pollingPeriod: default(TimeSpan?)
        );

        public bool WaitLocked (TimeSpan? pollingPeriod) => this.WaitLocked (
            timeout: default (TimeSpan?),
            pollingPeriod: pollingPeriod
        );

        public bool WaitLocked (TimeSpan? timeout, TimeSpan? pollingPeriod)
        {
            pollingPeriod = pollingPeriod ?? TimeSpan.FromMilliseconds (100);

            // The timer ticks at once, then every period (100 ms by default); the first tick that
            // finds the mutex held sets the event.
            using (var evt = new ManualResetEvent (false))
            using (Observable
                .Timer (TimeSpan.Zero, pollingPeriod.Value)
                .Where (_ => this.IsLocked ())
                .FirstAsync ()
                .Subscribe (_ => evt.Set ())
            ) {
                return timeout == null ? evt.WaitOne () : evt.WaitOne (timeout.Value);
            }
        }

        public void Dispose () => this.mutex.Dispose ();
    }
}
