/*
 * Serves HTTP GET response bodies from a two-level cache keyed by a SHA-256 hex of the URI and any
 * credentials. The first level is an in-memory dictionary; the second is optional files in a local
 * directory, aged by their last write time. Fetch returns the first entry not older than the
 * lifetime, and otherwise downloads through TryFetchAndUpdateCache, which writes both levels. A
 * failed request falls back to the file copy whatever its age. The dictionary is guarded by its
 * own lock, and file access by a separate lock object.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;

using IO = System.IO;

namespace Quanotra.Net.Utilities
{
    public sealed class HttpCache : IHttpCache
    {
        /// <summary>
        /// The lifetime comes from httpCache:lifetimeSeconds, defaulting to 60, and the directory
        /// from httpCache:path. An empty path turns off the file level.
        /// </summary>
        public HttpCache(IUnixClock clock, IConfiguration configuration)
            : this(clock, configuration.GetInt("httpCache:lifetimeSeconds", 60), configuration.GetString("httpCache:path", ""))
        {
        }

        private HttpCache(IUnixClock clock, int lifetimeSeconds, string localCachePath)
        {
            this.clock = clock;
            this.cache = new Dictionary<string, HttpCacheEntry>();
            this.lifetimeSeconds = lifetimeSeconds;
            // Resolved once to a full path. Null means the file level is off.
            this.localCachePath = string.IsNullOrEmpty(localCachePath) ? null : IO.Path.GetFullPath(localCachePath);
        }

        public static HttpCache Create(string localCachePath)
        {
            // Uses the shared system clock and a fixed 60-second lifetime.
            return new HttpCache(UnixClock.Instance, 60, localCachePath);
        }

        public async Task<ReadOnlyMemory<byte>> Fetch(Uri uri, HttpCacheFetchMode mode, NetworkCredential? credentials = null, CancellationToken ct = default)
        {
            if (uri is null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            // Including credentials in the key keeps responses fetched as different users in
            // separate entries.
            var hash = GetHash(uri, credentials);
            if (mode == HttpCacheFetchMode.BypassCache)
            {
                // BypassCache always downloads, but it still refreshes both levels with the
                // result.
                return await this.TryFetchAndUpdateCache(uri, credentials, hash, ct).ConfigureAwait(false);
            }

            HttpCacheEntry? entry;

            // First, try the in-memory cache
            lock (this.cache)
            {
                // An entry counts as fresh when its time is at or after the cut-off the clock
                // computes from the lifetime.
                if (this.cache.TryGetValue(hash, out var memoryEntry)
                    && memoryEntry.At >= this.clock.SinceSeconds(this.lifetimeSeconds))
                {
                    return memoryEntry.Data;
                }
            }

            // Next, try the local file cache
            entry = this.TryRestore(hash);

            // A fresh file hit is returned without being copied into the dictionary. Later calls
            // therefore read the file again until a download refreshes memory.
            if (entry is null
                || entry.At < this.clock.SinceSeconds(this.lifetimeSeconds))
            {
                // We failed to get a fresh entry. Therefore, we update the cache and propagate
                // any error that might have occured.
                return await this.TryFetchAndUpdateCache(uri, credentials, hash, ct).ConfigureAwait(false);
            }

            return entry.Data;
        }

        private async Task<ReadOnlyMemory<byte>> TryFetchAndUpdateCache(Uri uri, NetworkCredential? credentials, string hash, CancellationToken ct)
        {
            try
            {
                var data = await FetchFromUri(uri, credentials, ct).ConfigureAwait(false);
                // The entry is stamped with the current clock time, so freshness counts from the
                // download.
                var entry = new HttpCacheEntry(this.clock.Now, uri, data);

                // The file is written before the dictionary is updated. With no cache directory,
                // TryStore does nothing.
                this.TryStore(hash, entry);

                lock (this.cache)
                {
                    this.cache[hash] = entry;
                }
                return data;
            }
            catch (HttpRequestException)
            {
                // EnsureSuccessStatusCode also raises HttpRequestException, so an error status
                // falls back too. A stale file is accepted here, and the exception is rethrown
                // only when no file exists. Other exceptions, such as cancellation, propagate
                // without any fallback.
                var old = this.TryRestore(hash);
                if (old is not null)
                {
                    return old.Data;
                }

                throw;
            }
        }

        public void Clear()
        {
            // Only files in the cache directory are deleted. The in-memory dictionary is left as
            // is, so entries still fresh there keep being served.
            if (this.localCachePath is not null
                && IO.Directory.Exists(this.localCachePath))
            {
                foreach (var file in IO.Directory.GetFiles(this.localCachePath))
                {
                    // Setting attributes to Normal first lets read-only files be deleted. A file
                    // that still cannot be deleted is skipped.
                    IO.File.SetAttributes(file, IO.FileAttributes.Normal);
                    try
                    {
                        IO.File.Delete(file);
                    }
                    catch (IO.IOException)
                    {
                        // ignored
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // ignored
                    }
                }
            }
        }

        private static async Task<byte[]> FetchFromUri(Uri uri, NetworkCredential? credentials, CancellationToken ct)
        {
            // A new handler and client are built for each download and disposed at the end.
            // Credentials go to the handler, and certificate revocation is checked.
            using var handler = new HttpClientHandler() { Credentials = credentials, CheckCertificateRevocationList = true };
            using var webClient = new HttpClient(handler, false);

            var response = await webClient.GetAsync(uri, ct).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsByteArrayAsync(ct).ConfigureAwait(false);
        }

        private HttpCacheEntry? TryRestore(string hash)
        {
            var path = this.GetPath(hash);

            if (path is null)
            {
                return null;
            }

            // The exclusion lock serializes this instance's file reads and writes, so a read here
            // never overlaps a TryStore write.
            lock (this.exclusion)
            {
                var fileInfo = new IO.FileInfo(path);

                if (!fileInfo.Exists)
                {
                    return null;
                }

                // The file's last write time becomes the entry time. The entry's Uri is the file
                // path, not the requested URI.
                var unixSeconds = new UnixSeconds(fileInfo.LastWriteTimeUtc);
                var data = IO.File.ReadAllBytes(path);
                return new HttpCacheEntry(unixSeconds, new Uri(path), data);
            }
        }

        private void TryStore(string hash, HttpCacheEntry entry)
        {
            var path = this.GetPath(hash);

            if (path is null)
            {
                return;
            }

            lock (this.exclusion)
            {
                IO.File.WriteAllBytes(path, entry.Data);
            }
        }

        private string? GetPath(string hash)
        {
            if (this.localCachePath is null)
            {
                return null;
            }

            if (!IO.Directory.Exists(this.localCachePath))
            {
                // The directory is created on first use, so a configured path need not exist in
                // advance.
                IO.Directory.CreateDirectory(this.localCachePath);
            }

            // The file name is the hex hash itself, giving one file per URI and credential
            // combination.
            return IO.Path.Combine(this.localCachePath, hash);
        }

        private static string GetHash(Uri uri, NetworkCredential? credential)
        {
            if (credential is null)
            {
                return Sha256.ToHex(Sha256.ComputeHash(uri.ToString()));
            }
            else
            {
                // User name and password are hashed together with the URI, so a change to any of
                // them yields a different key.
                return Sha256.ToHex(Sha256.ComputeHash(new[]
                {
                    uri.ToString(),
                    credential.UserName,
                    credential.Password,
                }));
            }

        }

        private readonly IUnixClock clock;
        /// <summary>
        /// Guarded by lock(this.cache). Stale entries stay until a later download overwrites them.
        /// </summary>
        private readonly Dictionary<string, HttpCacheEntry> cache;
        private readonly int lifetimeSeconds;
        private readonly string? localCachePath;

        private readonly object exclusion = new();
    }

    /// <summary>
    /// Represents an HTTP response, including time of request and source url.
    /// </summary>
    internal sealed class HttpCacheEntry
    {
        public HttpCacheEntry(UnixSeconds at, Uri uri, byte[] data)
        {
            this.At = at;
            this.Uri = uri;
            this.Data = data;
        }

        /// <summary>
        /// The download time, or for entries read from disk the file's last write time.
        /// </summary>
        public UnixSeconds At { get; }
        public Uri Uri { get; }
        public byte[] Data { get; }
    }
}
