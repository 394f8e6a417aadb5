using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Net.Utilities
{
    /// <summary>
    /// A generic worker that executes a task asynchronously.
    /// Important: The worker requires async disposal via DisposeAsync.
    /// </summary>
    public sealed class GenericWorker<TItem> : GenericBroker<TItem>
    {
        /// <summary>
        /// A broker that never skips items, because no ignoreCurrentItem is passed. It must also be
        /// disposed with DisposeAsync.
        /// </summary>
        public GenericWorker(Func<TItem, CancellationToken, Task> asyncDoWork) : base(asyncDoWork)
        {
        }

        public void Execute(TItem item)
        {
            this.Produce(item);
        }
    }
}
