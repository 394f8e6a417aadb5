/*
 * Splits items into chunks, hands each chunk to a callback, and then adds the chunk's size to a
 * CommandCompletion, so progress advances one chunk at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal static class CommandStreamExtensions
    {
        public static void ChunkifyAndDispatchProgression<T>(this IEnumerable<T> elements, CommandCompletion completion, Action<IEnumerable<T>> onChunk, CancellationToken token, int chunkSize = 0)
        {
            // Count walks the sequence once and buffering walks it again, so the source must be
            // enumerable twice.
            completion.SetTotalOperations(elements.Count());

            // With 250 items and chunkSize 0, the size falls back to 100, giving chunks of 100,
            // 100 and 50 and progress of 0.4, 0.8 and 1.0.
            EnumerableEx
                .Buffer(elements, chunkSize > 0 ? chunkSize : completion.DefaultItemsRange)
                .ForEach(chunk =>
                {
                    onChunk(chunk);
                    completion.DispatchProgression(chunk.Count());
                });
        }

        public static void ChunkifyAndDispatchProgression<T>(this IEnumerable<T> elements, CommandCompletion completion, Action<IEnumerable<T>> onChunk, int chunkSize = 0)
        {
            elements.ChunkifyAndDispatchProgression(completion, onChunk, CancellationToken.None, chunkSize);
        }

        /// <summary>
        /// A stream cannot be counted ahead, so the caller sets the total operations first.
        /// </summary>
        public static Task ChunkifyAndDispatchProgression<T>(this IObservable<T> elements, CommandCompletion completion, Action<IEnumerable<T>> onChunk, CancellationToken token, int chunkSize = 0)
        {
            // Empty buffers are skipped. The task ends when the source completes, faults if the
            // source or the callback throws, and is cancelled through the token.
            return elements
                .Buffer(chunkSize > 0 ? chunkSize : completion.DefaultItemsRange)
                .Where(chunk => chunk.Count > 0)
                .Do(chunk =>
                {
                    onChunk(chunk);
                    completion.DispatchProgression(chunk.Count);
                })
                .LastOrDefaultAsync()
                .ToTask(token);
        }
    }
}
