/*
 * Supplies HTTP request content on demand in one of three modes: no content, a factory called for
 * every request, or a sequence read one item per request. SetContent hands the content to a setter
 * and returns a handle for the caller to dispose once the request is done. For a sequence,
 * disposing the handle advances the enumerator once more and then disposes it. This lets an
 * iterator run code after its single yield.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

#nullable enable

namespace Quanotra.Net.Utilities
{
    public sealed class HttpContentProvider
    {
        private HttpContentProvider()
        {
        }

        public HttpContentProvider(Func<HttpContent> creator)
        {
            ArgumentNullException.ThrowIfNull(creator);
            this.creator = creator;
        }

        public HttpContentProvider(System.Collections.Generic.IEnumerable<HttpContent> source)
        {
            ArgumentNullException.ThrowIfNull(source);
            this.source = source;
        }

        /// <summary>
        /// Empty has neither source nor creator, so SetContent sets nothing and returns a no-op
        /// handle.
        /// </summary>
        public static readonly HttpContentProvider Empty = new();
        private static readonly MediaTypeHeaderValue ApplicationJson = new("application/json");

        public static HttpContentProvider FromUtf8Json(ReadOnlyMemory<byte> utf8Json)
        {
            // The bytes are copied into a new array on each call, so every request gets its own
            // content object.
            return new HttpContentProvider(
                () => new ByteArrayContent(utf8Json.ToArray())
                {
                    Headers =
                    {
                        ContentType = ApplicationJson,
                    },
                });
        }

        public IDisposable SetContent(HttpRequestMessage request)
        {
            ArgumentNullException.ThrowIfNull(request);
            return this.SetContent(content => request.Content = content);
        }

        public IDisposable SetContent(Action<HttpContent> contentSetter)
        {
            ArgumentNullException.ThrowIfNull(contentSetter);

            if (this.source is not null)
            {
                var output = this.source.GetEnumerator();
                var disposable = output;
                // Each SetContent call starts a new enumerator, which must yield at least one
                // content.
                if (!output.MoveNext())
                {
                    throw new InvalidOperationException("Invalid state machine iterator");
                }

                contentSetter(output.Current);

                return Disposable.Create(() =>
                {
                    // A second item is an error: the sequence must yield exactly one content per
                    // request.
                    if (output.MoveNext())
                    {
                        throw new InvalidOperationException("Invalid state machine iterator");
                    }
                    disposable.Dispose();
                });
            }

            if (this.creator is not null)
            {
                var content = this.creator();
                var disposable = content as IDisposable;

                contentSetter(content);

                // The created content itself is returned as the handle, so disposing the handle
                // disposes the content.
                return disposable ?? NoOpDisposable.Instance;
            }

            return NoOpDisposable.Instance;
        }

        private readonly System.Collections.Generic.IEnumerable<HttpContent>? source;
        private readonly Func<HttpContent>? creator;

        private sealed class NoOpDisposable : IDisposable
        {
            void IDisposable.Dispose()
            {
            }

            public static readonly NoOpDisposable Instance = new();
        }
    }
}
