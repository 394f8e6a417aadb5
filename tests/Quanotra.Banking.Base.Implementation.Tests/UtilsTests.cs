/*
 * Exercises several helpers from the base library. These are the FeedsManager caching and
 * silencing rules, in-memory and on-disk zip archiving, and reading commands from JSON through
 * factory converters. It also covers Rx helpers and how banking exception error codes are built.
 * Feeds exposes the protected SubscribeToFeeds so that the test can watch what the manager emits.
 * Each test stands alone once the constructor has registered the base implementations.
 */
using System.Reactive.Linq;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Implementation;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Base.Utils.Archive;
using Xunit;

namespace Quanotra.Banking.Base.Implementation.Tests
{
    public class UtilsTests
    {
        public UtilsTests()
        {
            BaseInterfaceInitializer.Initialize();
        }

        /// <summary>
        /// Builds an in-memory file from a name and the UTF-8 bytes of the text.
        /// </summary>
        private static IFile File(string name, string text)
            => InterfaceProvider.Provide<IFileFactory>().Create(name, text.ToUTF8Bytes());

        private sealed class Feeds : FeedsManager<string>
        {
            public IObservable<Tuple<string, Dictionary<string, string>, string>> Subscribe() => SubscribeToFeeds(CancellationToken.None);
        }

        [Fact]
        public async Task FeedsManagerReleasesCachedItemsTaggedAndDropsThemWhenSilenced()
        {
            using var feeds = new Feeds();
            var received = new List<Tuple<string, Dictionary<string, string>, string>>();
            using var subscription = feeds.Subscribe().Subscribe(received.Add);

            // Forwarding is set with empty headers, and every received item is expected to carry
            // the forwarding target as Item1.
            feeds.SetForwarding("http://front/end", new Dictionary<string, string>());
            feeds.Feed("a");
            feeds.Feed("b");
            // The test expects a, b and c to be lost: a and b were already fed when AvoidNotify
            // ran, and c was fed while it was active. Only d, fed after EnsureNotify, should come
            // out on ReleaseCachedFeeds.
            feeds.AvoidNotify();
            feeds.Feed("c");
            feeds.EnsureNotify();
            feeds.Feed("d");
            feeds.ReleaseCachedFeeds();

            // Waits up to 50 times 100 ms for the first item, then 100 ms more so that any
            // unexpected extra item would arrive before the count is checked.
            for (var wait = 0; wait < 50 && received.Count == 0; wait++)
            {
                await Task.Delay(100);
            }
            await Task.Delay(100);
            Assert.Equal(new[] { "d" }, received.Select(item => item.Item3));
            Assert.Equal("http://front/end", received.Single().Item1);
        }

        [Fact]
        public void FilesArchiveAndUnarchiveInMemory()
        {
            var archive = new[] { File("a.txt", "first"), File("b.xml", "<b/>") }.Archive("bundle.zip");

            Assert.Equal("bundle.zip", archive.FileName);
            var files = archive.Unarchive().ToList();
            Assert.Equal(new[] { "a.txt", "b.xml" }, files.Select(file => file.FileName));
            Assert.Equal("<b/>", files[1].Content.ToUTF8String());

            // A file holding plain text is not a zip, so Unarchive on it throws ArgumentException.
            Assert.Throws<ArgumentException>(() => File("notes.txt", "plain").Unarchive());
        }

        [Fact]
        public void ArchiverSkipsEntriesLeavingTheTarget()
        {
            using var stream = new MemoryStream();
            // IsStreamOwner is false, so disposing the zip writer finishes the archive but leaves
            // the MemoryStream open for ToArray.
            using (var zip = new ZipOutputStream(stream) { IsStreamOwner = false })
            {
                // The "../" entry would resolve outside the extraction target, so only ok.txt is
                // expected back.
                foreach (var name in new[] { "../evil.txt", "ok.txt" })
                {
                    zip.PutNextEntry(new ZipEntry(name));
                    zip.Write("x".ToUTF8Bytes());
                    zip.CloseEntry();
                }
            }

            var files = InterfaceProvider.Provide<IFileFactory>().Create("report.zip", stream.ToArray()).Unarchive();

            Assert.Equal(new[] { "ok.txt" }, files.Select(file => file.FileName));
        }

        [Fact]
        public void FoldersAndSingleFilesArchiveOnDisk()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            try
            {
                // Creating source/sub in one call and then taking Parent gives the source folder
                // with a subfolder already in it.
                var source = Directory.CreateDirectory(Path.Combine(root, "source", "sub")).Parent.FullName;
                System.IO.File.WriteAllText(Path.Combine(source, "version"), "3");
                System.IO.File.WriteAllText(Path.Combine(source, "sub", "views.xml"), "<v/>");
                var archiver = InterfaceProvider.Provide<IArchiverFactory>().Create(ArchiveFormats.Zip);

                archiver.Archive(source, Path.Combine(root, "save.zip"));
                // The "xml" argument limits extraction so that only views.xml comes back. The
                // version file at the root is left out, and the sub folder is kept, as the
                // assertion on the full path shows.
                archiver.Unarchive(Path.Combine(root, "save.zip"), Path.Combine(root, "xml"), "xml");
                // The single-file pair round-trips one file to an exact output path rather than
                // into a folder.
                archiver.ArchiveFile(Path.Combine(source, "version"), Path.Combine(root, "version.zip"));
                archiver.UnarchiveFile(Path.Combine(root, "version.zip"), Path.Combine(root, "version.restored"));

                Assert.Equal(new[] { Path.Combine(root, "xml", "sub", "views.xml") }, Directory.GetFiles(Path.Combine(root, "xml"), "*", SearchOption.AllDirectories));
                Assert.Equal("<v/>", System.IO.File.ReadAllText(Path.Combine(root, "xml", "sub", "views.xml")));
                Assert.Equal("3", System.IO.File.ReadAllText(Path.Combine(root, "version.restored")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        private sealed class Command
        {
            public IUserConfig UserConfig { get; set; }
            public IFile File { get; set; }
        }

        [Fact]
        public void UserConfigAndFileAreReadFromCommandJson()
        {
            // Each converter builds its interface through the named factory, which lets the
            // Command properties be typed as interfaces.
            var converters = new JsonConverter[] { new FactoryElementConverter<IUserConfigFactory, IUserConfig>(), new FactoryElementConverter<IFileFactory, IFile>() };
            var json = "{\"UserConfig\":{\"Issuer\":\"Acme-1\",\"Url\":\"http://127.0.0.1:9/cb\",\"DataPath\":\"/data\",\"Locale\":\"fr\"},\"File\":{\"FileName\":\"a.xml\",\"Content\":\"PGEvPg==\"}}";

            var command = JsonConvert.DeserializeObject<Command>(json, converters);

            Assert.Equal("Acme-1", command.UserConfig.Issuer);
            Assert.Equal("http://127.0.0.1:9/cb", command.UserConfig.Url);
            Assert.Equal("/data", command.UserConfig.DataPath);
            Assert.Equal("<a/>", command.File.Content.ToUTF8String());

            // An issuer containing a slash is rejected during deserialization with
            // AppConfigException, and the message includes the offending value.
            var error = Assert.Throws<AppConfigException>(() => JsonConvert.DeserializeObject<Command>("{\"UserConfig\":{\"Issuer\":\"a/b\"}}", converters));
            Assert.Contains("a/b", error.Message);
        }

        [Fact]
        public void TicksCountFromOneWithoutBlockingTheSubscriber()
        {
            var ticks = new List<int>();
            var done = new ManualResetEventSlim();
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // Subscribe has to return within 500 ms, so Ticks does not block the subscriber.
            // Take(2) with the completion callback then shows the values start at 1.
            using (RxExtensions.Ticks(0, 1000).Take(2).Subscribe(ticks.Add, done.Set))
            {
                Assert.True(watch.ElapsedMilliseconds < 500);
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            }
            Assert.Equal(new[] { 1, 2 }, ticks);
        }

        [Fact]
        public void AsParallelDeliversAllItemsToEachSubscription()
        {
            // AsParallel(2) may deliver items out of order and on several threads. Synchronize
            // serializes them, and the results are sorted before comparing. The loop subscribes
            // twice to show that each subscription receives all 20 items.
            var items = Observable.Range(0, 20).AsParallel(2).Synchronize();
            for (var i = 0; i < 2; i++)
                Assert.Equal(Enumerable.Range(0, 20), items.ToList().Timeout(TimeSpan.FromSeconds(10)).Wait().OrderBy(x => x));
        }

        [Fact]
        public void BankingErrorCodeComesFromTheDeepestLayer()
        {
            // The code joins the three layer parts, so "Storage", "Database" and "Locked" give
            // StorageDatabaseLocked.
            var inner = new BankingException("store", "Storage", "Database", "Locked");
            Assert.Equal("StorageDatabaseLocked", inner.ErrorCode);
            // When an inner exception is passed, the outer one reports the inner code instead of
            // its own ApiCommandFailed.
            Assert.Equal("StorageDatabaseLocked", new BankingException("api", "Api", "Command", "Failed", inner).ErrorCode);
        }
    }
}
