/*
 * Exercises the storage layer through the interface provider against a LiteDB database kept in a
 * new temporary folder per test instance. The constructor registers the base and storage
 * implementations and builds a user config rooted in that folder. Open then asks the storage
 * factory for a "Views" database and loads it, so each test starts from an empty database unless
 * it reopens one. The tests cover persistence across reopening, snapshots, nested transactions,
 * upsert by key, index upkeep, nested updates, local storages and path resolution inside the data
 * folder.
 */
using BsonDocument = LiteDB.BsonDocument;
using System.Reactive.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Implementation;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Storage.Exceptions;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Implementation;
using Quanotra.Banking.Storage.Security;
using Xunit;

namespace Quanotra.Banking.Storage.Implementation.Tests
{
    public sealed class StorageTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder; Dispose
        /// deletes it with all its contents.
        /// </summary>
        private readonly string DataPath = Directory.CreateTempSubdirectory().FullName;
        private readonly IUserConfig Config;

        public StorageTests()
        {
            // Both initializers run before InterfaceProvider is asked for any implementation,
            // including the config factory on the next line.
            BaseInterfaceInitializer.Initialize();
            StorageInterfaceInitializer.Initialize();
            Config = InterfaceProvider.Provide<IUserConfigFactory>().Create("Acme", dataPath: DataPath);
        }

        public void Dispose()
        {
            Directory.Delete(DataPath, true);
        }

        /// <summary>
        /// shouldExist goes to Load: false opens a new database, while true requires an existing
        /// one and throws DatabaseException otherwise, as the Missing.db case shows. Calls that
        /// leave name null all reach the same database, so reopening finds earlier writes.
        /// </summary>
        private ILiteDatabase Open(bool shouldExist, string name = null)
        {
            var db = InterfaceProvider.Provide<IStorageFactory>().CreateLiteDb(Config, "Views", name);
            db.Load(shouldExist);
            return db;
        }

        /// <summary>
        /// Element type for the Payments table; Identification is the key column that the tests
        /// index, insert by and look up by.
        /// </summary>
        private sealed class Payment
        {
            public Guid Identification { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void StoreIsWrittenAndReadBackAfterReopening()
        {
            var id = Guid.NewGuid();
            using (var db = Open(false))
            {
                // A database that has never been written reports the event id "0-0".
                Assert.Equal("0-0", db.GetEvtId());
                var table = db.Db.GetCollection("Payments");
                // Indexes Identification, the column that InsertElements and PluckElement key on
                // below.
                table.TryCreateTable("Identification");
                table.InsertElements(new Payment { Identification = id, Name = "Rent" });
                // Stores a text file inside the database under the folder "LocalStorage"; after
                // reopening it is read back by name and listed by folder.
                db.UpsertUTF8File("LocalStorage.json", "{}", "LocalStorage");
                db.SetEvtId("3-1");
            }

            // Reopening with shouldExist true shows that everything above was kept after the first
            // handle was disposed.
            using (var db = Open(true))
            {
                Assert.Equal("Rent", db.Db.GetCollection("Payments").PluckElement("Identification", id, "Name").AsString);
                Assert.Equal("{}", db.GetUTF8File("LocalStorage.json", "LocalStorage"));
                Assert.Equal(new[] { "LocalStorage.json" }, db.ReadFolder("LocalStorage"));
                Assert.Equal("3-1", db.GetEvtId());
                // Only Payments is listed, so the stored file and the event id do not show up as
                // tables.
                Assert.Equal(new[] { "Payments" }, db.ListTables());
            }

            Assert.Throws<DatabaseException>(() => Open(true, "Missing.db"));
        }

        [Fact]
        public async Task SnapshotRestoresTablesFilesAndIndexes()
        {
            using var db = Open(false);
            var table = db.Db.GetCollection("Orders");
            table.TryCreateTable("Id", "Status");
            table.InsertDocuments(new BsonDocument { ["Id"] = "o1", ["Status"] = "Open" });
            db.UpsertUTF8File("settings.json", "{\"a\":1}");
            db.SetEvtId("5-0");
            // The snapshot holds the Orders table with its indexes, settings.json and event id
            // "5-0"; all three are then changed so the restore has something to undo.
            await db.SaveTo(Config, DataPath, "views.lite.snapshot");

            db.DeleteTables("Orders");
            db.DeleteFile("settings.json");
            db.SetEvtId("9-0");
            await db.RestoreFrom(Config, DataPath, "views.lite.snapshot");

            Assert.True(db.Db.GetCollection("Orders").ElementExists("Id", "o1"));
            Assert.Equal("{\"a\":1}", db.GetUTF8File("settings.json"));
            Assert.Equal("5-0", db.GetEvtId());
            // Two documents with Id 5 in one call throw, which shows the restore brought back the
            // unique Id index as well as the data.
            Assert.Throws<DatabaseException>(() => db.Db.GetCollection("Orders").InsertDocuments(new BsonDocument { ["Id"] = 5 }, new BsonDocument { ["Id"] = 5 }));

            // With clearIfNotFound true, a missing snapshot empties the database instead of
            // keeping the restored state, so no tables remain.
            await db.RestoreFrom(Config, DataPath, "missing.snapshot", clearIfNotFound: true);
            Assert.Empty(db.ListTables());
        }

        [Fact]
        public void NestedTransactionLeavesCommitAndRollbackToTheOuterOne()
        {
            using var db = Open(false);
            var table = db.Db.GetCollection("Bvrs");

            // The inner Commit does not commit on its own: the outer Rollback discards both the
            // insert and the event id change, leaving a count of 0 and "0-0".
            using (var outer = db.BeginTransaction())
            {
                table.Insert(new BsonDocument { ["Id"] = "b1" });
                using (var inner = db.BeginTransaction())
                {
                    db.SetEvtId("2-0");
                    inner.Commit();
                }
                outer.Rollback();
            }
            Assert.Equal(0, table.Count());
            Assert.Equal("0-0", db.GetEvtId());

            // A single transaction that is not nested keeps its insert on Commit.
            using (var transaction = db.BeginTransaction())
            {
                table.Insert(new BsonDocument { ["Id"] = "b2" });
                transaction.Commit();
            }
            Assert.Equal(1, table.Count());
        }

        [Fact]
        public void InsertingAnExistingKeyUpdatesTheElement()
        {
            using var db = Open(false);
            var payments = db.Db.GetCollection("Payments");
            payments.TryCreateTable("Identification");
            var id = Guid.NewGuid();
            payments.InsertElements(new Payment { Identification = id, Name = "Old" });
            var names = db.Db.GetCollection("Names");
            names.TryCreateTable("Name");
            names.InsertDocuments(new BsonDocument { ["Name"] = "n", ["V"] = 1 });

            // Returns 2 for two elements even though one updates an existing row. The table then
            // holds 2 rows, not 3: Old was replaced by New and Other was added.
            Assert.Equal(2, payments.InsertElements(new Payment { Identification = id, Name = "New" }, new Payment { Identification = Guid.NewGuid(), Name = "Other" }));
            // The same key "n" again changes V from 1 to 2 in place instead of adding a second
            // document.
            names.InsertDocuments(new BsonDocument { ["Name"] = "n", ["V"] = 2 });

            Assert.Equal(2, payments.Count());
            Assert.Equal("New", payments.PluckElement("Identification", id, "Name").AsString);
            Assert.Equal(2, names.PluckElement("Name", "n", "V").AsInt32);

            // A key whose text has the form of a Guid still matches itself on the second insert,
            // so V ends as 2 here too.
            var guidText = Guid.NewGuid().ToString();
            names.InsertDocuments(new BsonDocument { ["Name"] = guidText, ["V"] = 1 });
            names.InsertDocuments(new BsonDocument { ["Name"] = guidText, ["V"] = 2 });
            Assert.Equal(2, names.PluckElement("Name", guidText, "V").AsInt32);
        }

        [Fact]
        public void TablesKeepOnlyRequestedIndexesAndTakeNestedChanges()
        {
            using var db = Open(false);
            var table = db.Db.GetCollection("Headers");
            table.TryCreateTable("Id", "Date", "Kind");
            // The second call with fewer columns drops the Date index; afterwards only Id, Kind
            // and the built-in _id remain.
            table.TryCreateTable("Id", "Kind");
            table.InsertDocuments(new BsonDocument { ["Id"] = "h1", ["Info"] = new BsonDocument { ["Name"] = "a" } });

            // The anonymous object is merged into the nested Info document: Name is overwritten
            // with b and Label is added, while Id stays, so the element is still found by it.
            table.UpdateElement("Id", "h1", new { Info = new { Name = "b", Label = "c" } });

            // Lists the index names of Headers from LiteDB's $indexes system collection.
            var indexes = db.Db.GetCollection("$indexes").Find(LiteDB.Query.EQ("collection", "Headers")).Select(index => index["name"].AsString);
            Assert.Equal(new[] { "Id", "Kind", "_id" }, indexes.OrderBy(name => name, StringComparer.Ordinal));
            Assert.Equal("b", table.PluckElement("Id", "h1", "Info.Name").AsString);
            Assert.Equal("c", table.PluckElement("Id", "h1", "Info.Label").AsString);
            // A dotted path that does not exist gives a null BsonValue instead of throwing.
            Assert.True(table.PluckElement("Id", "h1", "Info.Missing").IsNull);
        }

        [Fact]
        public void DatabaseLocalStorageKeepsEntriesInTheDatabase()
        {
            using var db = Open(false);
            var factory = InterfaceProvider.Provide<IStorageFactory>();
            // The storage gets the database through a delegate, so both storages below share db
            // and the second reads what the first wrote.
            using (var storage = factory.CreateDatabaseLocalStorage(Config, () => db))
            {
                storage.Load(false);
                // The last argument marks the entry as public (true) or not (false); Get has to be
                // called with the same flag.
                storage.Set("http://front", new Dictionary<string, string>(), "Theme", "dark", true);
                storage.Set("http://front", new Dictionary<string, string>(), "Token", "secret", false);
            }

            using var reloaded = factory.CreateDatabaseLocalStorage(Config, () => db);
            reloaded.Load(true);
            Assert.Equal("dark", reloaded.Get("Theme", true));
            Assert.Equal("secret", reloaded.Get("Token", false));
            // Asking for the non-public Token as public throws LocalStorageException.
            Assert.Throws<LocalStorageException>(() => reloaded.Get("Token", true));
        }

        [Fact]
        public async Task LocalStoragesAnnounceOnlyPublicValuesAndTheirRemovalOnClear()
        {
            using var db = Open(false);
            var factory = InterfaceProvider.Provide<IStorageFactory>();
            // Runs the same checks on the database-backed and the transactable storage, so both
            // have to behave alike.
            foreach (var storage in new Quanotra.Banking.Storage.LocalStorage.ILocalStorage[] { factory.CreateDatabaseLocalStorage(Config, () => db), factory.CreateTransactableLocalStorage(Config) })
            {
                using (storage)
                {
                    storage.Load(false);
                    storage.Set("http://front", new Dictionary<string, string>(), "Theme", "dark", true);
                    storage.Set("http://front", new Dictionary<string, string>(), "Token", "secret", false);
                    var changes = new List<string>();
                    using var cts = new CancellationTokenSource();
                    // Item3 and Item4 are formatted as old and new value. Appends and the final
                    // read both lock the list, and errors on the streams are ignored.
                    storage.Changes("Theme", cts.Token).Subscribe(change => { lock (changes) changes.Add($"Theme:{change.Item3}>{change.Item4}"); }, _ => { });
                    storage.Changes("Token", cts.Token).Subscribe(change => { lock (changes) changes.Add($"Token:{change.Item3}>{change.Item4}"); }, _ => { });

                    // NotifyAll followed by ReleaseChanges announces the current values. Only the
                    // public Theme reaches its subscriber, as ">dark", and Token produces nothing;
                    // the delay gives the subscribers time to receive it.
                    storage.NotifyAll("http://front", new Dictionary<string, string>());
                    storage.ReleaseChanges();
                    await Task.Delay(300);
                    // DefaultIfEmpty keeps the await from throwing when Clear's observable
                    // completes without a value. The removal then arrives as "dark>", with an
                    // empty new value.
                    await storage.Clear(Config).DefaultIfEmpty();
                    storage.ReleaseChanges();
                    await Task.Delay(300);

                    lock (changes)
                    {
                        Assert.Equal(new[] { "Theme:>dark", "Theme:dark>" }, changes);
                    }
                    cts.Cancel();
                }
            }
        }

        [Fact]
        public void PathsAreTakenFromTheDataFolder()
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            Directory.CreateDirectory(Path.Combine(DataPath, "Store", "Sub"));
            System.IO.File.WriteAllText(Path.Combine(DataPath, "Store", "Sub", "Data.TXT"), "x");

            // A relative path with backslashes resolves under the data folder using the platform's
            // separator.
            Assert.Equal(Path.Combine(DataPath, "Store", "Sub"), fileSystem.GetRealPath(Config, "Store\\Sub"));
            Assert.True(fileSystem.FileExists(Config, "Store/Sub/Data.TXT"));
            // Insensitive comparison ignores both case and the trailing slash; Sensitive does not
            // ignore case.
            Assert.True(fileSystem.IsPathEqual(Path.Combine(DataPath, "store"), Path.Combine(DataPath, "STORE") + "/", CaseSensitivity.Insensitive));
            Assert.False(fileSystem.IsPathEqual(Path.Combine(DataPath, "store"), Path.Combine(DataPath, "STORE"), CaseSensitivity.Sensitive));
            // Given a path in the wrong case, returns the path as cased on disk:
            // store/SUB/data.txt becomes Store/Sub/Data.TXT.
            Assert.Equal(new[] { Path.Combine(DataPath, "Store", "Sub", "Data.TXT") }, fileSystem.GetActualFileCasingPaths(Path.Combine(DataPath, "store", "SUB", "data.txt")));
        }
    }
}
