using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Quanotra.Banking.Shell.Backend
{
    /// <summary>
    /// State of the server: "Running", then "Shutdown" when the front end asks for it, then
    /// "Disposed". The latest state is replayed to each new subscriber.
    /// </summary>
    internal class StatusQueue : IDisposable
    {
        public StatusQueue()
        {
            this.Statuses = new BehaviorSubject<string>("Running");
        }

        /// <summary>
        /// The action runs once, on the task pool, so a shutdown request can be answered before
        /// the server stops.
        /// </summary>
        public void OnShutdown(Action onShutdown)
        {
            this.Statuses
                .Where(status => status == "Shutdown")
                .Take(1)
                .ObserveOn(TaskPoolScheduler.Default)
                .Subscribe(status => onShutdown());
        }

        public Task SignalShutdown()
        {
            lock (this.Statuses)
            {
                if (!this.Disposed)
                {
                    this.Statuses.OnNext("Shutdown");
                }
            }
            return Task.CompletedTask;
        }

        public IObservable<string> GetStatuses()
        {
            return this.Statuses;
        }

        public void Dispose()
        {
            lock (this.Statuses)
            {
                if (!this.Disposed)
                {
                    this.Disposed = true;
                    this.Statuses.OnNext("Disposed");
                    this.Statuses.OnCompleted();
                }
            }
        }

        private readonly BehaviorSubject<string> Statuses;
        private bool Disposed;
    }
}
