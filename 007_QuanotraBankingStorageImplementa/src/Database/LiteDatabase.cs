/*
 * Wraps one LiteDB file. Load opens the handle kept in Db, and every other member goes through
 * that handle, so Load comes first and Dispose or Reset closes it. Stored files live in LiteDB's
 * file storage under ids built by FileId. The last applied event id is a single document in
 * "_info". Save, restore and the clear operations are passed to Run, which makes them observables
 * that act only when subscribed and report one progress value of 1. Shrinking is deferred:
 * AddShrinkOperation sets a flag that the next Shrink call acts on.
 */
namespace Quanotra.Banking.Storage.Implementation.Database
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using Quanotra.Banking.Base;
    using Quanotra.Banking.Base.Config;
    using Quanotra.Banking.Base.Extensions;
    using Quanotra.Banking.Storage.Database;
    using Quanotra.Banking.Storage.Exceptions;
    using Quanotra.Banking.Storage.Log;

    /// <summary>
    /// One LiteDB file holding the tables, the files (in LiteDB's file storage, their id being
    /// "folder/name") and the id of the last event applied. Tables whose name starts with "_"
    /// belong to LiteDB or to this class.
    /// </summary>
    internal class LiteDatabase : ILiteDatabase
    {
        /// <summary>
        /// Its leading "_" keeps it out of ListTables and ClearTables.
        /// </summary>
        private const string InfoTable = "_info";
        /// <summary>
        /// Id of the only document in InfoTable; its "Value" field holds the event id.
        /// </summary>
        private const string EvtIdKey = "EvtId";

        /// <summary>
        /// Lower than any event id the event store gives, so a new database applies every event.
        /// </summary>
        private const string InitialEvtId = "0-0";

        /// <summary>
        /// Nothing is opened here, and Db stays null until Load.
        /// </summary>
        public LiteDatabase(IUserConfig config, string filePath, bool logOperations)
        {
            this.Config = config;
            this.FilePath = filePath;
            this.LogOperations = logOperations;
        }

        public LiteDB.LiteDatabase Db { get; private set; }

        public void Load(bool shouldExist, bool isReadonly = false)
        {
            // When shouldExist is false, LiteDB creates a missing file on open.
            if (shouldExist && !File.Exists(this.FilePath))
            {
                throw new DatabaseException($"Database {this.FilePath} does not exist");
            }
            this.Log("Loading database {0}", this.FilePath);
            // A reload disposes the earlier handle first, so switching between read-only and
            // writable mode never leaves two handles on the same file.
            this.Db?.Dispose();
            this.Db = new LiteDB.LiteDatabase(new LiteDB.ConnectionString { Filename = this.FilePath, ReadOnly = isReadonly });
            this.IsReadonly = isReadonly;
        }

        /// <summary>
        /// Closes the database and deletes its file, so the next load starts empty.
        /// </summary>
        public void Reset()
        {
            this.Log("Resetting database {0}", this.FilePath);
            // The handle must be closed before the file can be deleted. Dispose also nulls Db, so
            // Load is needed before any further use.
            this.Dispose();
            File.Delete(this.FilePath);
            // Also removes LiteDB's log file next to it: "data.db" gives "data-log.db".
            // File.Delete does nothing when a file is missing.
            File.Delete(Path.ChangeExtension(this.FilePath, null) + "-log" + Path.GetExtension(this.FilePath));
        }

        public void AddShrinkOperation()
        {
            // Only marks the request, so several requests before Shrink lead to a single rebuild.
            this.ShrinkRequested = true;
        }

        public void Shrink()
        {
            if (this.ShrinkRequested)
            {
                this.Log("Shrinking database {0}", this.FilePath);
                // The flag is cleared only after Rebuild returns, so a rebuild that throws stays
                // requested.
                this.Db.Rebuild();
                this.ShrinkRequested = false;
            }
        }

        public void DeleteTables(params string[] tables)
        {
            foreach (var table in tables)
            {
                this.Db.DropCollection(table);
            }
        }

        public void UpsertFile(string fileName, byte[] content, string folder = null)
        {
            using var stream = new MemoryStream(content);
            // Uploading to an existing id replaces its content. The id carries the folder, while
            // the stored file name is the bare name.
            this.Db.FileStorage.Upload(FileId(fileName, folder), fileName, stream);
        }

        public byte[] GetFile(string fileName, string folder = null)
        {
            var id = FileId(fileName, folder);
            // A missing file gives null instead of an exception.
            if (!this.Db.FileStorage.Exists(id))
            {
                return null;
            }
            using var stream = new MemoryStream();
            this.Db.FileStorage.Download(id, stream);
            return stream.ToArray();
        }

        public string GetUTF8File(string fileName, string folder = null)
        {
            // A null from GetFile passes through as null.
            return this.GetFile(fileName, folder)?.ToUTF8String();
        }

        public void UpsertUTF8File(string fileName, string content, string folder = null)
        {
            this.UpsertFile(fileName, content.ToUTF8Bytes(), folder);
        }

        public void DeleteFile(string fileName, string folder = null)
        {
            this.Db.FileStorage.Delete(FileId(fileName, folder));
        }

        public bool FileExists(string fileName, string folder = null)
        {
            return this.Db.FileStorage.Exists(FileId(fileName, folder));
        }

        public IEnumerable<string> ReadFolder(string folder)
        {
            // With a folder the prefix is "folder/", so "a" matches "a/x" but not "ab/x". With no
            // folder the prefix is "" and every file matches. Deeper segments stay in the returned
            // names: reading "a" returns "b/c" for the id "a/b/c".
            var prefix = FileId("", folder);
            return this.Db.FileStorage.FindAll()
                .Where(file => file.Id.StartsWith(prefix, StringComparison.Ordinal))
                .Select(file => file.Id.Substring(prefix.Length))
                .ToList();
        }

        public void DeleteFolder(string folder)
        {
            // ReadFolder returns a finished list, so deleting inside the loop doesn't disturb it.
            // FileId rebuilds each full id: "b/c" in "a" gives "a/b/c".
            foreach (var fileName in this.ReadFolder(folder))
            {
                this.DeleteFile(fileName, folder);
            }
        }

        public void SetEvtId(string evtId)
        {
            // Upserting under the fixed key keeps exactly one event-id document.
            this.Db.GetCollection(InfoTable).Upsert(EvtIdKey, new LiteDB.BsonDocument { ["Value"] = evtId });
        }

        public string GetEvtId()
        {
            // A new or fully cleared database has no such document, so it returns InitialEvtId.
            return this.Db.GetCollection(InfoTable).FindById(EvtIdKey)?["Value"].AsString ?? InitialEvtId;
        }

        public LiteTransaction BeginTransaction()
        {
            // The transaction works on the handle that is open at the time of the call.
            return new LiteTransaction(this.Db);
        }

        public IEnumerable<string> ListTables()
        {
            // Tables starting with "_" are left out, and the list is built at once.
            return this.Db.GetCollectionNames().Where(name => !name.StartsWith("_", StringComparison.Ordinal)).ToList();
        }

        /// <summary>
        /// Copies the database file, with its log written into it first, to folder/name.
        /// </summary>
        public IObservable<double> SaveTo(IUserConfig config, string folder, string name)
        {
            return Run(() =>
            {
                var destination = Path.Combine(folder, name);
                this.Log("Saving database {0} to {1}", this.FilePath, destination);
                // Checkpoint moves committed changes from the log into the data file, so copying
                // that file alone captures them.
                this.Db.Checkpoint();
                // FileShare.ReadWrite is needed because the open handle keeps the file open.
                using var source = new FileStream(this.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // An existing file at the destination is overwritten.
                using var target = File.Create(destination);
                source.CopyTo(target);
            });
        }

        /// <summary>
        /// Replaces every table, file and index with those of the copy at folder/name; without a
        /// copy the database is cleared, or left as it is.
        /// </summary>
        public IObservable<double> RestoreFrom(IUserConfig config, string folder, string name, bool clearIfNotFound = true)
        {
            return Run(() =>
            {
                var source = Path.Combine(folder, name);
                if (!File.Exists(source))
                {
                    // Dropping every table includes "_info", so GetEvtId falls back to "0-0". When
                    // clearIfNotFound is false nothing changes, and the observable still
                    // completes.
                    if (clearIfNotFound)
                    {
                        this.DropAll(name => true);
                    }
                    return;
                }
                this.Log("Restoring database {0} from {1}", this.FilePath, source);
                // The saved file is read from a temporary copy, so LiteDB never opens the source
                // itself. The finally block deletes the copy.
                var copy = Path.GetTempFileName();
                // A database kept read-only for lookups is written in the write mode, then returned to it.
                var wasReadonly = this.IsReadonly;
                try
                {
                    if (wasReadonly)
                    {
                        // Reopened writable before anything is dropped or inserted.
                        this.Load(false, false);
                    }
                    File.Copy(source, copy, true);
                    using var saved = new LiteDB.LiteDatabase(new LiteDB.ConnectionString { Filename = copy, ReadOnly = true });
                    // Every current table is dropped, bookkeeping ones too, so the restored
                    // "_info" brings back the saved event id.
                    this.DropAll(name => true);
                    foreach (var table in saved.GetCollectionNames())
                    {
                        var target = this.Db.GetCollection(table);
                        target.InsertBulk(saved.GetCollection(table).FindAll());
                        // Index definitions are read from LiteDB's "$indexes" system collection.
                        // "_id" is skipped because every collection already has it.
                        foreach (var index in saved.GetCollection("$indexes").Find(LiteDB.Query.EQ("collection", table)))
                        {
                            if (index["name"].AsString != "_id")
                            {
                                target.EnsureIndex(index["name"].AsString, index["expression"].AsString, index["unique"].AsBoolean);
                            }
                        }
                    }
                }
                finally
                {
                    File.Delete(copy);
                    if (wasReadonly)
                    {
                        // Runs after success and failure alike, so a read-only database always
                        // returns to read-only mode.
                        this.Load(false, true);
                    }
                }
            });
        }

        public IObservable<double> ClearTables(IUserConfig config)
        {
            // Keeps "_" tables, so the event id survives. ClearDatabase drops those too, which
            // resets the id to "0-0".
            return Run(() => this.DropAll(name => !name.StartsWith("_", StringComparison.Ordinal)));
        }

        public IObservable<double> ClearIndexes(IUserConfig config, params string[] skipIndexes)
        {
            return Run(() =>
            {
                foreach (var table in this.ListTables())
                {
                    // Index names come from "$indexes"; "_id" and the names in skipIndexes are
                    // kept.
                    var indexes = this.Db.GetCollection("$indexes").Find(LiteDB.Query.EQ("collection", table))
                        .Select(index => index["name"].AsString)
                        .Where(index => index != "_id" && !skipIndexes.Contains(index))
                        .ToList();
                    indexes.ForEach(index => this.Db.GetCollection(table).DropIndex(index));
                }
            });
        }

        public IObservable<double> ClearDatabase(IUserConfig config)
        {
            return Run(() => this.DropAll(name => true));
        }

        public void Dispose()
        {
            // Nulling Db makes a second Dispose do nothing.
            this.Db?.Dispose();
            this.Db = null;
        }

        private void DropAll(Func<string, bool> tableFilter)
        {
            this.Log("Clearing database {0}", this.FilePath);
            // Names are collected with ToList before dropping, because dropping changes the list
            // being read.
            foreach (var table in this.Db.GetCollectionNames().Where(tableFilter).ToList())
            {
                this.Db.DropCollection(table);
            }
        }

        private static string FileId(string fileName, string folder)
        {
            // A null or empty folder gives the bare name; otherwise ("x", "a") gives "a/x".
            return string.IsNullOrEmpty(folder) ? fileName : folder + "/" + fileName;
        }

        private static IObservable<double> Run(Action action)
        {
            // Observable.Create defers the action to subscription, so nothing happens before
            // Subscribe. Each subscription runs the action again, synchronously on the subscribing
            // thread.
            return Observable.Create<double>(observer =>
            {
                try
                {
                    action();
                    observer.OnNext(1);
                    observer.OnCompleted();
                }
                catch (Exception ex)
                {
                    // Failures reach the subscriber as a DatabaseException with the original as
                    // the inner exception, instead of being thrown from Subscribe.
                    observer.OnError(new DatabaseException("Database operation failed", ex));
                }
                // The work is already over when this returns, so there is nothing left to cancel.
                return Disposable.Empty;
            });
        }

        private void Log(string format, params object[] args)
        {
            if (this.LogOperations)
            {
                // Each message gets the "Storage::Database - " prefix, and Config is handed to the
                // logger with it.
                InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "Storage::Database - " + format, args);
            }
        }

        private readonly IUserConfig Config;
        private readonly string FilePath;
        private readonly bool LogOperations;
        private bool ShrinkRequested;
        /// <summary>
        /// Mode of the current handle; RestoreFrom reads it to reopen the handle writable and then
        /// switch back.
        /// </summary>
        private bool IsReadonly;
    }
}
