/*
 * Exercises the SQLite-backed event store end to end against a temporary data folder. The
 * constructor registers the base, storage, model and event-store implementations before the config
 * and the event factory are provided. Open always loads the store before returning it, and Commit
 * pairs one emit with one commit. Describe flattens retrieved events into "id=value" strings for
 * compact assertions. Sql opens its own unpooled connection to inspect or damage the database file
 * directly, outside the store.
 */
using System.IO.Compression;
using System.Reactive.Linq;
using Microsoft.Data.Sqlite;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Implementation;
using Quanotra.Banking.EventStore.ES;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.EventStore.Implementation;
using Quanotra.Banking.Model;
using Quanotra.Banking.Model.Implementation;
using Quanotra.Banking.Model.Save.Factories;
using Quanotra.Banking.Storage.Implementation;
using Xunit;

namespace Quanotra.Banking.EventStore.Implementation.Tests
{
    public sealed class EventStoreTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own fresh temporary folder, so stores from different tests
        /// never share files; Dispose deletes it recursively.
        /// </summary>
        private readonly string DataPath = Directory.CreateTempSubdirectory().FullName;
        private readonly IUserConfig Config;
        private readonly IDomainEventFactory Events;

        public EventStoreTests()
        {
            BaseInterfaceInitializer.Initialize();
            StorageInterfaceInitializer.Initialize();
            ModelInterfaceInitializer.Initialize();
            EventStoreInterfaceInitializer.Initialize();
            Config = InterfaceProvider.Provide<IUserConfigFactory>().Create("Acme", dataPath: DataPath);
            Events = InterfaceProvider.Provide<IDomainEventFactory>();
        }

        public void Dispose()
        {
            Directory.Delete(DataPath, true);
        }

        /// <summary>
        /// Tests dispose each store before they open the same folder again, so the second store
        /// reads only what reached the disk.
        /// </summary>
        private IEventStore Open()
        {
            var store = InterfaceProvider.Provide<IEventStoreFactory>().Create(Config);
            store.Load();
            return store;
        }

        /// <summary>
        /// Each call opens a new commit, so on an empty store the first call answers "1-0" and the
        /// next "2-0".
        /// </summary>
        private string Commit(IEventStore store, IDomainEvent evt)
        {
            var id = store.EmitEvent(evt, "test", new Dictionary<string, string>());
            store.CommitEvents();
            return id;
        }

        /// <summary>
        /// Uses the setting's value for setting events and the event type for any other event. A
        /// setting "a" committed at 1-0 gives "1-0=a", and a checkpoint marker at 3-0 gives
        /// "3-0=CheckpointRetrieved".
        /// </summary>
        private static string[] Describe(IEnumerable<Tuple<string, IDomainEvent>> events)
        {
            return events.Select(e => e.Item1 + "=" + ((e.Item2 as ISettingSet)?.Value ?? e.Item2.Type)).ToArray();
        }

        /// <summary>
        /// Runs one scalar query and returns its result as a string. Pooling=False makes disposing
        /// the connection release the file, so the raw write below and the later store open don't
        /// meet a handle left open.
        /// </summary>
        private static string Sql(string dbPath, string sql)
        {
            using var conn = new SqliteConnection($"Data Source={dbPath};Pooling=False");
            conn.Open();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            return Convert.ToString(cmd.ExecuteScalar());
        }

        [Fact]
        public void CommittedEventsAreReadBackAfterReopening()
        {
            using (var store = Open())
            {
                // Event ids read "commit-index": both emits before the first commit belong to
                // commit 1, so the second is "1-1", and CommitEvents answers the two events it
                // wrote.
                store.EmitEvent(Events.SettingSet("k", "a", true), "test", new Dictionary<string, string>());
                Assert.Equal("1-1", store.EmitEvent(Events.SettingSet("k", "b", true), "test", new Dictionary<string, string>()));
                Assert.Equal(2, store.CommitEvents());
                // An event that is emitted and then cancelled is never persisted, as the reopened
                // store shows.
                store.EmitEvent(Events.SettingSet("k", "dropped", true), "test", new Dictionary<string, string>());
                store.CancelEvents();
            }

            using (var store = Open())
            {
                Assert.Equal("1-1", store.GetLastEventId());
                Assert.Equal(new[] { "1-0=a", "1-1=b" }, Describe(store.RetrievePersistedEvents()));
                // Only commit 1 exists on disk, so the next commit is numbered 2 and its first
                // event is "2-0".
                Assert.Equal("2-0", Commit(store, Events.SettingSet("k", "c", true)));
            }
        }

        [Fact]
        public void CheckpointKeepsOlderEventsAndATornStoreIsRecovered()
        {
            // A minimal snapshot zip with one views.json entry. leaveOpen keeps the MemoryStream
            // usable after the archive is disposed, and disposing the archive finishes writing the
            // zip.
            var snapshot = new MemoryStream();
            using (var zip = new ZipArchive(snapshot, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(zip.CreateEntry("views.json").Open()))
            {
                writer.Write("{}");
            }

            using (var store = Open())
            {
                Commit(store, Events.SettingSet("k", "a", true));
                Commit(store, Events.SettingSet("k", "b", true));
                // The checkpoint itself occupies commit 3 (it reads back as
                // "3-0=CheckpointRetrieved"), so the next commit is "4-0". Commits 1 to 2 are kept
                // in EventStore.backup.1-2.db.zip.
                store.TakeCheckpoint(Config, snapshot, new ModelVersion(3, 0));
                Assert.Equal("4-0", Commit(store, Events.SettingSet("k", "c", true)));
            }
            Assert.True(File.Exists(Path.Combine(DataPath, "Events", "EventStore.backup.1-2.db.zip")));

            // A torn write (after a restart): the commits index page is zeroed.
            var dbPath = Path.Combine(DataPath, "Events", "EventStore.db");
            // Drops the SQLite connections the store left in the pool, so the file can be read and
            // overwritten directly.
            SqliteConnection.ClearAllPools();
            var pageSize = int.Parse(Sql(dbPath, "PRAGMA page_size;"));
            // The first index of the Commits table, by name, is the page to damage; rootpage is
            // its 1-based page number in the file.
            var indexPage = int.Parse(Sql(dbPath, "SELECT rootpage FROM sqlite_master WHERE type='index' AND tbl_name='Commits' ORDER BY name LIMIT 1;"));
            using (var file = File.OpenWrite(dbPath))
            {
                // Pages are numbered from 1, so page n starts at byte (n - 1) * page_size. With
                // 4096-byte pages, page 3 starts at byte 8192.
                file.Position = (long)(indexPage - 1) * pageSize;
                file.Write(new byte[pageSize]);
            }
            // The zeroed index page makes the integrity check report errors instead of "ok".
            Assert.NotEqual("ok", Sql(dbPath, "PRAGMA integrity_check;"));

            using (var store = Open())
            {
                // Loading the damaged store leaves a database that passes the integrity check
                // again, with its events still readable.
                Assert.Equal("ok", Sql(dbPath, "PRAGMA integrity_check;"));
                var events = store.RetrievePersistedEvents().ToList();
                Assert.Equal(new[] { "3-0=CheckpointRetrieved", "4-0=c" }, Describe(events));
                // Reading the checkpoint event unpacks its snapshot into a temporary folder, where
                // the views.json entry written above is found.
                Assert.True(File.Exists(Path.Combine(((ICheckpointRetrieved)events[0].Item2).TempFolder, "views.json")));
                // Retrieving after commit 1, index 0 reaches back past the checkpoint into the
                // backed-up events. It yields b at 2-0 and then c at 4-0, without the checkpoint
                // marker.
                Assert.Equal(new[] { "2-0=b", "4-0=c" }, Describe(store.RetrievePersistedEvents(1, 0)));
                Assert.Equal("5-0", Commit(store, Events.SettingSet("k", "d", true)));
            }
        }

        [Fact]
        public async Task SavedStoreIsRestoredIntoAnotherDataFolder()
        {
            var saveFolder = Path.Combine(DataPath, "Save");
            Directory.CreateDirectory(saveFolder);
            var content = InterfaceProvider.Provide<ISaveContentFactory>().CreateDefault();
            using (var store = Open())
            {
                Commit(store, Events.SettingSet("k", "a", true));
                await store.Save(Config, saveFolder, content);
                // A save that holds only the setting event counts as an empty saved event store.
                // Once a BvrsAcked event is committed and saved again, it no longer does.
                Assert.True(store.IsSaveEventStoreEmpty(Config, saveFolder));
                Commit(store, Events.BvrsAcked(new[] { "bvr-1" }));
                await store.Save(Config, saveFolder, content);
                Assert.False(store.IsSaveEventStoreEmpty(Config, saveFolder));
            }

            // A second config on a separate data folder, so the restore writes into a store that
            // never held the saved events.
            var otherConfig = InterfaceProvider.Provide<IUserConfigFactory>().Create("Acme", dataPath: Path.Combine(DataPath, "Other"));
            using (var store = InterfaceProvider.Provide<IEventStoreFactory>().Create(otherConfig))
            {
                store.Load();
                Commit(store, Events.SettingSet("k", "replaced", true));
                await store.Restore(otherConfig, saveFolder, false);
                // The event committed before the restore is gone afterwards: the store holds
                // exactly the saved events, and numbering resumes after them at "3-0".
                Assert.Equal(new[] { "1-0=a", "2-0=BvrsAcked" }, Describe(store.RetrievePersistedEvents()));
                Assert.Equal("3-0", Commit(store, Events.SettingSet("k", "b", true)));
            }
            // The restore leaves one file in the target store's Restorations folder.
            Assert.Single(Directory.GetFiles(Path.Combine(DataPath, "Other", "Events", "Restorations")));
        }
    }
}
