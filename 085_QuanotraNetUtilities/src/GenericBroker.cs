/*
 * Queues items in an unbounded channel and forwards them one at a time to an async sender, from a
 * single background task started in the constructor. Produce writes to the channel from any
 * thread. ForwarderJob reads an item, can wait a throttle delay for a later one, drops the current
 * item if ignoreCurrentItem says a queued later item replaces it, and awaits the sender.
 * DisposeAsync cancels the job, which keeps draining queued items until the queue is empty or the
 * shutdown delay elapses.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Quanotra.Net.Utilities
{
    /// <summary>
    /// A generic broker that forwards messages from a sender to an asynchronous sending function.
    /// Important: The broker requires async disposal via DisposeAsync.
    /// </summary>
    public class GenericBroker<TItem> : IAsyncDisposable
    {
        public GenericBroker(Func<TItem, CancellationToken, Task> asyncSender, Func<TItem, TItem, bool>? ignoreCurrentItem = null)
        {
            this.asyncSender = asyncSender ?? throw new ArgumentNullException(nameof(asyncSender));
            // The default never skips, so every item reaches the sender.
            this.ignoreCurrentItem = ignoreCurrentItem ?? ((_, _) => false);

            channel = Channel.CreateUnbounded<TItem>();
            this.jobCts = new CancellationTokenSource();
            this.jobTask = Task.Run(() => this.ForwarderJob(this.jobCts.Token));
        }

        public void Produce(TItem item)
        {
            // The channel is unbounded and this class never completes its writer, so TryWrite
            // accepts the item without waiting.
            this.channel.Writer.TryWrite(item);
        }

        public void ConfigureShutdownDelay(int milliseconds)
        {
            // Read by the job when shutdown begins. A value of 0 or less stops the job at
            // cancellation even if items remain.
            this.shutdownDelayMs = milliseconds;
        }

        public void ConfigureThrottleDelay(int milliseconds)
        {
            // A value of 0 or less sends each item as soon as it is read.
            this.throttleDelayMs = milliseconds;
        }


        public async ValueTask DisposeAsync()
        {
            // Cancelling starts the drain phase in ForwarderJob. Awaiting jobTask returns once the
            // queue is empty or the shutdown delay has cut the drain off.
            this.jobCts.Cancel();
            this.jobCts.Dispose();
            await this.jobTask.ConfigureAwait(false);
            GC.SuppressFinalize(this);
        }

        private async Task ForwarderJob(CancellationToken ct)
        {
            using var timeoutCts = new CancellationTokenSource();
            var originalCt = ct;
            var timeoutCt = timeoutCts.Token;

            while (true)
            {
                try
                {
                    var message = await this.channel.Reader.ReadAsync(ct).ConfigureAwait(false);

                    if (this.throttleDelayMs > 0)
                    {
                        // Waits up to the throttle delay for another item to arrive, so the skip
                        // check below has a later item to compare against.
                        await this.WaitForMessages(this.throttleDelayMs, ct).ConfigureAwait(false);
                    }

                    if (this.channel.Reader.TryPeek(out var maybeLaterItem))
                    {
                        // Suppose the ignore function always returns true and A, B, C arrive in a
                        // burst. A is skipped because B is queued, B is skipped because C is
                        // queued, and only C is sent.
                        if (this.ignoreCurrentItem(message, maybeLaterItem))
                            continue;
                    }
                    await this.asyncSender(message, ct).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (ct.IsCancellationRequested)
                {
                }
                catch (Exception)
                {
                    // An item whose sender throws is not retried. The short pause stops a sender
                    // that fails on every call from spinning the loop.
                    await Task.Delay(10, CancellationToken.None).ConfigureAwait(false);
                }

                if (originalCt.IsCancellationRequested)
                {
                    if (this.channel.Reader.Count == 0)
                        break;

                    // Switches once from the cancelled token to the timeout token, so reads and
                    // sends can go on draining. The originalCt == ct test keeps the timer from
                    // being restarted on later passes.
                    if (this.shutdownDelayMs > 0 && originalCt == ct)
                    {
                        timeoutCts.CancelAfter(this.shutdownDelayMs);
                        ct = timeoutCt;
                    }
                }

                // The cancellation got triggered by CancelAfter, we've to stop to avoid hacing this job running
                // forever in case of a blocked sender.
                if (ct.IsCancellationRequested)
                {
                    // Reached when the shutdown delay expires. With no delay configured it is
                    // reached at once, since ct then remains the cancelled original token.
                    break;
                }
            }
        }

        private async Task<bool> WaitForMessages(int timeout, CancellationToken ct)
        {
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            cts.CancelAfter(timeout);

            try
            {
                // Completes as soon as an item is available. A timeout or outer cancellation is
                // caught and counts as no further item.
                await this.channel.Reader.WaitToReadAsync(cts.Token).ConfigureAwait(false);
                return true;
            }
            catch (OperationCanceledException)
            {
            }

            return false;
        }

        private readonly Func<TItem, CancellationToken, Task> asyncSender;
        private readonly Func<TItem, TItem, bool> ignoreCurrentItem;
        private readonly Channel<TItem> channel;
        private readonly CancellationTokenSource jobCts;
        private readonly Task jobTask;

        private int throttleDelayMs = 0;
        private int shutdownDelayMs = 10000;
    }
}
