/*
 * Abstracts fetching response bytes through a cache, with an overload that always uses the cache.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Net.Utilities
{
    public interface IHttpCache
    {
        Task<ReadOnlyMemory<byte>> Fetch(Uri uri, HttpCacheFetchMode mode, NetworkCredential? credentials = null, CancellationToken ct = default);

        /// <summary>
        /// Default implementation that forwards to Fetch with HttpCacheFetchMode.UseCache.
        /// </summary>
        Task<ReadOnlyMemory<byte>> Fetch(Uri uri, NetworkCredential? credentials, CancellationToken ct)
            => this.Fetch(uri, HttpCacheFetchMode.UseCache, credentials, ct);
    }
}
