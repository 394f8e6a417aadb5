/*
 * Checks BucketAgent against two backends: a bucket server started in process on a free loopback
 * port, and a local bucket store under the temporary HOME set by the static constructor. Agent
 * registers the services a BucketAgent resolves: the given service, compressor and encryptor, a
 * generic decompressor, and a generic decryptor built from a key that can differ from the
 * encryptor's. Remote tests start a server, create a bucket through BucketStoreService and reach
 * it through BucketService. The tests cover settings with sequence checks, prefixed items and
 * files, and a cancelled copy releasing its file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Account.Model;
using Quanotra.Bucket.BucketStore;
using Quanotra.Bucket.Compression;
using Quanotra.Bucket.Crypto;
using Quanotra.Bucket.HttpClient;
using Quanotra.Bucket.LocalBucketStore;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelClient.Results;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Bucket.ModelCommon.Results;
using Quanotra.Configuration.Model;
using Quanotra.Utility.Compression.Model;
using Quanotra.Utility.Crypto.Model;
using Quanotra.Utility.Ioc;
using Quanotra.Utility.IO.Model.FileSystem;
using Xunit;

namespace Quanotra.Bucket.Agent.Tests
{
    public class BucketAgentTests
    {
        static readonly CancellationToken ct = CancellationToken.None;

        /// <summary>
        /// A static constructor runs once before the first test, so all tests share one temporary
        /// HOME.
        /// </summary>
        static BucketAgentTests()
        {
            // LocalStore (local buckets) lives under $HOME/.local/share.
            System.Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory().FullName);
        }

        class Resolver : IResolver
        {
            public readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();
            /// <summary>
            /// A type that was never registered makes the dictionary lookup throw.
            /// </summary>
            public T Resolve<T>() => (T)this.Services[typeof(T)];
        }

        class Configuration : IConfiguration
        {
            /// <summary>
            /// No authentication and an empty JSON object are all the services get from this
            /// configuration.
            /// </summary>
            public AuthType Auth => AuthType.None;
            public string Serialize() => "{}";
        }

        /// <summary>
        /// Decompression and decryption always use the generic implementations, so reading depends
        /// on them accepting whatever the given compressor and encryptor wrote; the default key
        /// matches the "secret" given to the encryptors in the tests.
        /// </summary>
        static BucketAgent Agent(IBucketService service, ICompressor compressor, IEncryptor encryptor, string key = "secret")
        {
            var resolver = new Resolver();
            resolver.Services[typeof(ICompressor)] = compressor;
            resolver.Services[typeof(IDecompressor)] = new GenericDecompressor();
            resolver.Services[typeof(IEncryptor)] = encryptor;
            resolver.Services[typeof(IDecryptor)] = new GenericDecryptor(key);
            resolver.Services[typeof(IBucketService)] = service;
            resolver.Services[typeof(IFileSystem)] = new Quanotra.Utility.IO.Platform.Win32.FileSystem();
            return new BucketAgent(resolver);
        }

        static async Task<(IAsyncDisposable Server, Uri Root)> StartServer()
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped again so
            // the server can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var app = BucketServer.Server.Build(port, Directory.CreateTempSubdirectory().FullName);
            await app.StartAsync();
            return (app, new Uri($"http://127.0.0.1:{port}/"));
        }

        static async Task<BucketService> CreateRemoteBucket(Uri root)
        {
            var machineId = Guid.NewGuid();
            // The bucket is created through the store service, then opened through a BucketService
            // with the same root and machine id.
            var store = new BucketStoreService(root, machineId, null, new Configuration());
            var created = await store.CreateBucket(new BucketDescription(null, "mandate", "", "a@b.c", BucketStatus.Enabled, 0), ct).GetResult(ct);
            return new BucketService(root, created.BucketId, machineId, null, new Configuration());
        }

        [Fact]
        public async Task RemoteBucket_UploadsAndDownloadsSettings_WithVersionCheck()
        {
            var (server, root) = await StartServer();
            await using var _ = server;
            var bucket = await CreateRemoteBucket(root);
            var agent = Agent(bucket, new GZipCompressor(), new BouncyEncryptor("secret"));
            // The payload is 50,016 bytes: 14 characters of opening text, 50,000 'x' characters
            // and 2 closing characters.
            var settings = Encoding.UTF8.GetBytes("{\"settings\": \"" + new string('x', 50000) + "\"}");

            var missing = await agent.DownloadData("settings", ct);
            // A missing item reports FileNotFound and still returns a sequence id, which the first
            // upload passes as the version it expects.
            Assert.Equal(ResultCode.FileNotFound, missing.ResultCode);

            var first = await agent.UploadData("settings", settings, missing.SequenceId, ct);
            Assert.Equal(ResultCode.Success, first.ResultCode);
            var download = await agent.DownloadData("settings", ct);
            Assert.Equal(settings, download.ItemData);
            // The download reports the same sequence id that the upload returned.
            Assert.Equal(first.SequenceId, download.SequenceId);

            // Another machine wrote in between: an upload against the old sequence id is refused.
            var second = await agent.UploadData("settings", Encoding.UTF8.GetBytes("{}"), download.SequenceId, ct);
            Assert.Equal(ResultCode.Success, second.ResultCode);
            var stale = await agent.UploadData("settings", settings, download.SequenceId, ct);
            // The stale upload is refused, reports the current sequence id from the second upload
            // and leaves "{}" in place.
            Assert.Equal(ResultCode.SequenceMismatch, stale.ResultCode);
            Assert.Equal(second.SequenceId, stale.SequenceId);
            Assert.Equal("{}", Encoding.UTF8.GetString((await agent.DownloadData("settings", ct)).ItemData));

            // Read with the wrong key, the data fails to decompress instead of coming back as garbage.
            var wrongKey = Agent(bucket, new GZipCompressor(), new BouncyEncryptor("secret"), "wrong");
            await Assert.ThrowsAnyAsync<Exception>(() => wrongKey.DownloadData("settings", ct));
        }

        [Fact]
        public async Task RemoteBucket_UploadsAndDownloadsItemsAndFilesUnderPrefix()
        {
            var (server, root) = await StartServer();
            await using var _ = server;
            var agent = Agent(await CreateRemoteBucket(root), new DeflateCompressor(), new BouncyEncryptor("secret"));

            var first = await agent.UploadMultipleData(new Dictionary<string, byte[]> { ["a"] = new byte[] { 1, 2 }, ["b"] = new byte[0] }, "syn", ct);
            await agent.UploadMultipleData(new Dictionary<string, byte[]> { ["c"] = new byte[] { 3 } }, "oth", ct);
            var all = await agent.DownloadMultipleData(ct, "syn", 0, -1, -1);
            // Three items were written across both prefixes, so the bucket sequence id is 3, while
            // Data holds only the two under syn; the empty item b is described as "b:".
            Assert.Equal(3, all.BucketSequenceId);
            Assert.Equal(new[] { "a:1,2", "b:" }, Describe(all.Data));

            // Only items written after the given sequence id come back.
            await agent.UploadMultipleData(new Dictionary<string, byte[]> { ["a"] = new byte[] { 9 } }, "SYN", ct);
            // The item was written under "SYN" yet comes back when reading "syn", so prefixes
            // match regardless of case.
            var newer = await agent.DownloadMultipleData(ct, "syn", 0, first.SequenceId, -1);
            Assert.Equal(new[] { "a:9" }, Describe(newer.Data));

            // GetAwaiter().GetResult() rethrows the exception itself rather than an
            // AggregateException, and Assert.Throws demands exactly System.Exception.
            Assert.Throws<Exception>(() => agent.UploadMultipleData(new Dictionary<string, byte[]>(), "sync", ct).GetAwaiter().GetResult());

            var folder = await UploadAndDownloadFile(agent, "fld-report.txt");
            // Downloading a file that was never uploaded throws RequestException.
            await Assert.ThrowsAsync<RequestException>(() => agent.DownloadFile("fld-missing.txt", Path.Combine(folder, "missing.txt"), ct));
        }

        [Fact]
        public async Task RemoteBucket_KeepsAnItemNameHoldingAHash()
        {
            var (server, root) = await StartServer();
            await using var _ = server;
            var agent = Agent(await CreateRemoteBucket(root), new ZeroCompressor(), new ZeroEncryptor());
            // The name holds a space and a '#', which in a URL would start the fragment, so the
            // name must be escaped to reach the server intact.
            var name = "fld-Compta #2.cre";

            var missing = await agent.DownloadData(name, ct);
            Assert.Equal(ResultCode.Success, (await agent.UploadData(name, new byte[] { 1, 2 }, missing.SequenceId, ct)).ResultCode);
            Assert.Equal(new byte[] { 1, 2 }, (await agent.DownloadData(name, ct)).ItemData);
        }

        /// <summary>
        /// Uploads a dated, read-only file under the "fil" prefix, then fetches it alone and with its
        /// prefix: both copies carry its content, date and attribute. Returns the file's folder.
        /// </summary>
        static async Task<string> UploadAndDownloadFile(BucketAgent agent, string listedName)
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var source = Path.Combine(folder, "report.txt");
            File.WriteAllText(source, "report " + new string('y', 40000));
            // A fixed UTC write time and the read-only attribute are set so both downloads can be
            // checked for them.
            var written = new DateTime(2020, 5, 4, 3, 2, 1, DateTimeKind.Utc);
            File.SetLastWriteTimeUtc(source, written);
            File.SetAttributes(source, FileAttributes.ReadOnly);

            await agent.UploadMultipleFiles(new Dictionary<string, string> { ["fld-report.txt"] = source }, "fil", ct);
            var copy = Path.Combine(folder, "copy", "report.txt");
            await agent.DownloadFile("fld-report.txt", copy, ct);
            // Exactly one file must be listed under the prefix, under the name the caller expects.
            var listed = Assert.Single((await agent.DownloadMultipleFiles(ct, "fil", 0, -1, -1)).Files);
            Assert.Equal(listedName, listed.Key.itemName);
            foreach (var path in new[] { copy, listed.Value })
            {
                Assert.Equal(File.ReadAllText(source), File.ReadAllText(path));
                Assert.Equal(written, File.GetLastWriteTimeUtc(path));
                Assert.True(File.GetAttributes(path).HasFlag(FileAttributes.ReadOnly));
            }
            return folder;
        }

        [Fact]
        public async Task AFileToUpload_IsReleasedWhenItsCopyIsCancelled()
        {
            var source = Path.GetTempFileName();
            var fileSystem = new Quanotra.Utility.IO.Platform.Win32.FileSystem();
            var reader = fileSystem.CreateReader(source);

            // The token is already cancelled, so the copy must end with OperationCanceledException
            // or a subclass such as TaskCanceledException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => reader.CopyTo(fileSystem.CreateWriter(source + ".copy"), new CancellationToken(true)));
            // Opening with FileShare.None succeeds only when no other handle on the file is still
            // open, which shows the reader let go of it.
            File.Open(source, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        /// <summary>
        /// Turns each item into its name, a colon and its comma-separated bytes, and sorts the
        /// strings, so results do not depend on dictionary order.
        /// </summary>
        static string[] Describe(Dictionary<ItemNameDecomposed, byte[]> data)
        {
            var list = new List<string>();
            foreach (var item in data)
            {
                list.Add(item.Key.itemName + ":" + string.Join(",", item.Value));
            }
            list.Sort();
            return list.ToArray();
        }

        [Fact]
        public async Task LocalBucket_UploadsAndDownloadsSettingsAndFiles()
        {
            var created = await new LocalBucketStoreService(new Uri("http://localhost:4321/"), null, new Configuration())
                .CreateBucket(new BucketDescription(null, "local", "", "", BucketStatus.Enabled, 0), ct).GetResult(ct);
            var agent = Agent(new LocalBucketService(created.BucketId), new ZeroCompressor(), new ZeroEncryptor());

            // A missing settings item is an empty file, any other missing item an error.
            Assert.Equal(ResultCode.EmptyFile, (await agent.DownloadData("settings", ct)).ResultCode);
            await Assert.ThrowsAsync<RequestException>(() => agent.DownloadData("abc-missing", ct));

            // Files are listed under their name past the prefix.
            await UploadAndDownloadFile(agent, "report.txt");

            // Both uploads pass sequence id 0 and neither result is checked; the 6-byte "second"
            // must replace the 21-byte first content whole, so the read gives "second" and not
            // "second" followed by 15 leftover bytes.
            await agent.UploadData("abc-data", Encoding.UTF8.GetBytes("first, longer content"), 0, ct);
            await agent.UploadData("abc-data", Encoding.UTF8.GetBytes("second"), 0, ct);
            var download = await agent.DownloadData("abc-data", ct);
            Assert.Equal(ResultCode.Success, download.ResultCode);
            Assert.Equal("second", Encoding.UTF8.GetString(download.ItemData));
        }
    }
}
