/*
 * Routes bytes written to an IOutputStream through a caller-supplied Stream wrapper before they
 * reach a target IOutputStream. PushThrough builds a wrapper that is written to and collects its
 * output in memory, while PullThrough stores the raw bytes in memory and later reads them back
 * through a wrapper that is read from. Both hold everything until FlushAndClose, which hands the
 * whole result to the target in one Write and then closes the target, so the target sees exactly
 * one Write and one FlushAndClose.
 */
using Quanotra.Synchro.Utility.IO.Model.FileSystem;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Quanotra.Synchro.Utility.IO.Model.Adapters
{
    public static class Adapter
    {
        /// <summary>
        /// The adapter function is called once, in the wrapper's constructor, with the in-memory
        /// stream it must write into.
        /// </summary>
        public static IOutputStream PushThrough(IOutputStream output, Func<Stream, Stream> adapter)
        {
            if (adapter is null)
            {
                throw new ArgumentNullException(nameof(adapter));
            }

            return new OutputStreamWithAdapter(adapter, async (bytes) =>
            {
                await output.Write(bytes, bytes.Length).ConfigureAwait(false);
                await output.FlushAndClose().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Unlike PushThrough, writes land untransformed in memory and the transform is applied
        /// only while reading them back at FlushAndClose.
        /// </summary>
        public static IOutputStream PullThrough(IOutputStream output, Func<Stream, Stream> adapter)
        {
            if (adapter is null)
            {
                throw new ArgumentNullException(nameof(adapter));
            }

            return new InputStreamWithAdapter(adapter, output);
        }

        /// <summary>
        /// Reads stream to its end into memory, so the target receives a single Write even when
        /// stream yields data in pieces, and then closes output.
        /// </summary>
        public static async Task Forward(Stream stream, IOutputStream output)
        {
            if (stream is null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            if (output is null)
            {
                throw new ArgumentNullException(nameof(output));
            }

            using (var buffer = new MemoryStream())
            {
                // PERF: Use a buffer. I don't know how CopyToAsync() works internally,
                //       but since we do not now what std we are using (zlib, seven-zip?)
                //       it's probably better to stick to a more conservative approach
                //

                await stream.CopyToAsync(buffer).ConfigureAwait(false);
                byte[] bytes = buffer.ToArray();

                // Write all bytes in one shot.
                //

                await output.Write(bytes, bytes.Length).ConfigureAwait(false);
                await output.FlushAndClose().ConfigureAwait(false);
            }
        }

        private sealed class OutputStreamWithAdapter : IOutputStream
        {
            public OutputStreamWithAdapter(Func<Stream, Stream> adapter, Func<byte[], Task> emitter)
            {
                if (adapter is null)
                {
                    throw new ArgumentNullException(nameof(adapter));
                }

                if (emitter is null)
                {
                    throw new ArgumentNullException(nameof(emitter));
                }

                this.stream = new MemoryStream();
                // The wrapper targets this.stream, so anything it emits stays in memory until
                // FlushAndClose.
                this.adapter = adapter(this.stream);
                this.emitter = emitter;
            }

            Task IOutputStream.Write(byte[] buffer, int length)
            {
                this.adapter.Write(buffer, 0, length);

                return Task.CompletedTask;
            }

            Task IOutputStream.FlushAndClose()
            {
                // Flush and Dispose come before reading the memory stream so the wrapper has
                // written everything it still holds; ToArray still returns the content of a
                // MemoryStream that the wrapper's Dispose may have closed.
                this.adapter.Flush();
                this.adapter.Dispose();

                byte[] bytes = this.stream.ToArray();

                this.stream.Dispose();

                return this.emitter(bytes);
            }

            private readonly MemoryStream stream;
            private readonly Stream adapter;
            private readonly Func<byte[], Task> emitter;
        }

        private sealed class InputStreamWithAdapter : IOutputStream
        {
            public InputStreamWithAdapter(Func<Stream, Stream> adapter, IOutputStream output)
            {
                if (adapter is null)
                {
                    throw new ArgumentNullException(nameof(adapter));
                }

                if (output is null)
                {
                    throw new ArgumentNullException(nameof(output));
                }

                this.stream = new MemoryStream();
                // Here the wrapper reads from this.stream, while Write fills this.stream directly
                // with untransformed bytes.
                this.adapter = adapter(this.stream);
                this.output = output;
            }

            Task IOutputStream.Write(byte[] buffer, int length)
            {
                this.stream.Write(buffer, 0, length);

                return Task.CompletedTask;
            }

            async Task IOutputStream.FlushAndClose()
            {
                // Rewinds to the start, because Write left the position at the end and the wrapper
                // reads from the current position.
                this.stream.Seek(0, SeekOrigin.Begin);

                // Forward reads through the wrapper, writes the transformed bytes to output and
                // closes output, so the disposals below come last.
                await Forward(this.adapter, this.output).ConfigureAwait(false);

                this.adapter.Dispose();
                this.stream.Dispose();
            }

            private readonly MemoryStream stream;
            private readonly Stream adapter;
            private readonly IOutputStream output;
        }
    }
}
