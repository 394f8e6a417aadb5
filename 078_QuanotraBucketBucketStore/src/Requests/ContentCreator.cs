/*
 * Collects bytes for one part of a multipart upload. Write queues copies of the data. The
 * PushStreamContent exposed as Content drains the queue into the HTTP body when
 * BucketUploaderItems sends it, and stops once Close has completed the queue.
 */
using Quanotra.Utility.IO.Model.FileSystem;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace Quanotra.Bucket.BucketStore.Requests
{
    public class ContentCreator : IOutputStream
    {
        private readonly BufferBlock<byte[]> queue;

        public ContentCreator(CancellationToken ct)
        {
            Content = new PushStreamContent(async (stream, httpContent, context) =>
            {
                while (await queue.OutputAvailableAsync(ct).ConfigureAwait(false))
                {
                    var buffer = await queue.ReceiveAsync(ct).ConfigureAwait(false);
                    await stream.WriteAsync(buffer, 0, buffer.Length, ct).ConfigureAwait(false);
                }

                await stream.FlushAsync().ConfigureAwait(false);
                stream.Dispose();
            });

            queue = new BufferBlock<byte[]>();
        }

        public Task Close(CancellationToken ct)
        {
            queue.Complete();
            // Close only ends the queue. A completed task is returned because the actual sending
            // belongs to the multipart request that owns Content.
            return Task.FromResult(0);
        }

        public async Task Write(byte[] buffer, int length, CancellationToken ct)
        {
            await queue.SendAsync(buffer.Take(length).ToArray(), ct);
        }


        public PushStreamContent Content { get; }
    }
}
