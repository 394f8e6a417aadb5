/*
 * Keeps a string key-value store in memory and mirrors it as one JSON document inside the database
 * returned by the supplied function, which is called afresh on each access. Load must run first:
 * it creates the change feed and fills the dictionary from that document, writing an empty one if
 * none exists. Each Set, Remove and Clear rewrites the whole document and then passes a (key, old
 * value, new value) change to the feed, but only for public entries. Changes exposes that feed per
 * key. SaveTo and RestoreFrom copy the stored document to and from a plain file through the file
 * system services.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.LocalStorage;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Exceptions;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Storage.Log;
using Newtonsoft.Json;
using System.Reactive.Linq;
using System.Threading;


namespace Quanotra.Banking.Storage.Implementation.LocalStorage
{
    internal class DatabaseLocalStorage : IDatabaseLocalStorage
    {
        /// <summary>
        /// Only stores its arguments. Entries and EntriesFeeds stay null until Load, so every other
        /// member needs Load to have run first.
        /// </summary>
        public DatabaseLocalStorage(IUserConfig config, Func<ILiteDatabase> getDatabaseFunc, string folder, string fileName)
        {
            this.Folder = folder;
            this.FileName = fileName;
            this.GetDatabase = getDatabaseFunc;
            this.Config = config;
        }

        /// <summary>
        /// A new feed manager is created before the entries are read, so Changes subscriptions
        /// taken from an earlier manager are not carried over to this one.
        /// </summary>
        public void Load(bool shouldExist)
        {
            var logger = InterfaceProvider.Provide<ILogger>();

            logger.WriteLine(
                this.Config,
                "Storage::Storage - Loading database local storage located at {0}/{1}",
                this.Folder,
                this.FileName);
            this.EntriesFeeds = new EntriesFeedsManager();
            this.LoadEntries();
        }


        /// <summary>
        /// Clears the entries and disposes the feed, and logs any exception as a crash instead of
        /// rethrowing it. Afterwards the dictionary is empty rather than null, so Get returns null
        /// for every key.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.Entries?.Clear();
                this.EntriesFeeds?.Dispose();
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>()
                    .WriteCrash(ex, "Could not dispose database local storage");
            }
        }

        /// <summary>
        /// A null value is treated as a delete. Otherwise the entry is replaced or added, and the
        /// whole dictionary is written back before any change is fed. A change is fed only when the
        /// entry is public after the call.
        /// </summary>
        public void Set(
            string sourceEndpoint,
            Dictionary<string, string> userData,
            string key,
            string value,
            bool isPublic
        )
        {
            if (value == null)
            {
                this.Remove(sourceEndpoint, userData, key);
                return;
            }

            if (this.Entries.ContainsKey(key))
            {
                var oldValue = this.Entries[key].Value;
                // Update builds a new entry, so visibility follows the latest call. Turning a
                // private entry public feeds its former private value as the old value, while
                // turning a public entry private feeds nothing.
                this.Entries[key] = this.Entries[key].Update(value, isPublic);

                this.WriteFile();
                
                if (this.Entries[key].IsPublic)
                {
                    this.EntriesFeeds.SetForwarding(sourceEndpoint, userData);
                    this.EntriesFeeds.Feed(new Tuple<string, string, string>(key, oldValue, value));
                }

                return;
            }

            // The key is known to be absent here, so Add cannot meet a duplicate. The fed change
            // reports null as the old value.
            this.Entries.Add(key, new LocalStorageEntry(value, isPublic));
            this.WriteFile();
            
            if (!isPublic)
            {
                return;
            }
            
            this.EntriesFeeds.SetForwarding(sourceEndpoint, userData);
            this.EntriesFeeds.Feed(new Tuple<string, string, string>(key, null, value));

        }

        /// <summary>
        /// Removing a missing key does nothing: there is no write and no notification. The value
        /// and flag are read before removal because the feed needs the old value once the entry is
        /// gone.
        /// </summary>
        public void Remove(
            string sourceEndpoint,
            Dictionary<string, string> userData,
            string key
        )
        {
            if (!this.Entries.ContainsKey(key))
            {
                return;
            }

            var oldValue = this.Entries[key].Value;
            var isPublic = this.Entries[key].IsPublic;
            this.Entries.Remove(key);

            this.WriteFile();
            
            if (!isPublic)
            {
                return;
            }

            this.EntriesFeeds.SetForwarding(sourceEndpoint, userData);
            this.EntriesFeeds.Feed(new Tuple<string, string, string>(key, oldValue, null));
        }


        /// <summary>
        /// A missing key returns null whether or not onlyPublic is set. Only an existing private
        /// entry requested with onlyPublic throws.
        /// </summary>
        public string Get(string key, bool onlyPublic)
        {
            if (!this.Entries.ContainsKey(key))
            {
                return null;
            }

            if (onlyPublic && !this.Entries[key].IsPublic)
            {
                throw new LocalStorageException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Cannot get key {0} because it is not public",
                        key));
            }

            return this.Entries[key].Value;
        }

        /// <summary>
        /// Each subscriber sees only changes to this key, throttled by 50 ms in the feed manager,
        /// so a burst of sets inside that window arrives as its last change. The nested (key, old,
        /// new) tuple is flattened into separate old and new values.
        /// </summary>
        public IObservable<Tuple<string, Dictionary<string, string>, string, string>> Changes(string key, CancellationToken token)
        {
            return this.EntriesFeeds.SubscribeToDiffs(key, token)
                .Select(
                    tuple => new Tuple<string, Dictionary<string, string>, string, string>(
                        tuple.Item1,
                        tuple.Item2,
                        tuple.Item3.Item2,
                        tuple.Item3.Item3
                    )
                );
        }


        /// <summary>
        /// Observable.Create runs this body on every subscription, so each subscriber triggers
        /// another copy, and the empty disposable means unsubscribing does not stop it. When the
        /// database holds no such file, nothing is written, but 1 and completion are still
        /// reported.
        /// </summary>
        public IObservable<double> SaveTo(IUserConfig config, string folder, string name)
        {
            return Observable.Create<double>(
                observer =>
                {
                    try
                    {
                        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                        var writer = InterfaceProvider.Provide<IFileWriter>();

                        var destPath = fileSystem.CombinePath(
                            new[] {folder, name}
                        );

                        if (this.GetDatabase().FileExists(this.FileName, this.Folder))
                        {
                            var fileContent = this.GetDatabase().GetFile(this.FileName, this.Folder);

                            writer.Write(config, destPath, fileContent);
                        }

                        observer.OnNext(1);
                        observer.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }

                    return System.Reactive.Disposables.Disposable.Empty;
                }
            );
        }


        /// <summary>
        /// Copies a plain file's text into the database document and then reloads the entries from
        /// the database. If the source file is missing, the database document is left as it is and
        /// simply reloaded.
        /// </summary>
        public IObservable<double> RestoreFrom(IUserConfig config, string folder, string name, bool clearIfNotFound = true)
        {
            return Observable.Create<double>(
                observer =>
                {
                    try
                    {
                        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                        var reader = InterfaceProvider.Provide<IFileReader>();

                        var sourcePath = fileSystem.CombinePath(
                            new[] {folder, name}
                        );

                        if (fileSystem.FileExists(config, sourcePath))
                        {
                            var data = reader.Read(config, sourcePath);

                            this.GetDatabase().UpsertUTF8File(
                                this.FileName,
                                data,
                                this.Folder
                            );
                        }

                        // Reloading replaces the dictionary. LoadEntries throws for empty content
                        // or JSON that deserializes to null, and that exception reaches the
                        // observer as an error.
                        this.LoadEntries();

                        observer.OnNext(1);
                        observer.OnCompleted();

                        // Runs after OnCompleted, so once the observer is done every public entry
                        // is fed as a fresh addition with a null old value.
                        this.NotifyAll(config.Url, config.UserData);
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }

                    return System.Reactive.Disposables.Disposable.Empty;
                }
            );
        }


        public IObservable<double> Clear(IUserConfig config)
        {
            return Observable.Create<double>(
                observer =>
                {
                    try
                    {
                        // Subscribers of public keys are told each removed value, reported as
                        // removals with a null new value.
                        var removedEntries = new List<KeyValuePair<string, LocalStorageEntry>>(this.Entries);
                        // The snapshot is taken first because the same dictionary is emptied
                        // before the loop reads it. The empty dictionary is stored before any
                        // removal is fed.
                        this.Entries.Clear();
                        this.WriteFile();
                        this.EntriesFeeds.SetForwarding(config.Url, config.UserData);
                        foreach (var kv in removedEntries)
                        {
                            if (kv.Value.IsPublic)
                            {
                                this.EntriesFeeds.Feed(new Tuple<string, string, string>(kv.Key, kv.Value.Value, null));
                            }
                        }
                        observer.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }

                    return System.Reactive.Disposables.Disposable.Empty;
                }
            );
        }


        public void AvoidNotify()
        {
            this.EntriesFeeds.AvoidNotify();
        }

        public void EnsureNotify()
        {
            this.EntriesFeeds.EnsureNotify();
        }

        public void ReleaseChanges()
        {
            this.EntriesFeeds.ReleaseCachedFeeds();
        }

        public void AbortChanges()
        {
            this.EntriesFeeds.ClearCachedFeeds();
        }


        /// <summary>
        /// Feeds every public entry as an addition with null as the old value. Nothing is written,
        /// and private entries stay silent.
        /// </summary>
        public void NotifyAll(string sourceEndpoint, Dictionary<string, string> userData)
        {
            this.EntriesFeeds.SetForwarding(sourceEndpoint, userData);

            foreach (var kv in this.Entries)
            {
                if (!kv.Value.IsPublic)
                {
                    continue;
                }

                this.EntriesFeeds.Feed(new Tuple<string, string, string>(kv.Key, null, kv.Value.Value));
            }
        }

        /// <summary>
        /// When the document is missing, the store starts empty and stores {} so later loads find
        /// it. Whitespace-only content, and JSON that deserializes to null such as the literal
        /// null, throw LocalStorageException, while malformed JSON fails inside JsonConvert.
        /// </summary>
        private void LoadEntries()
        {
            if (!this.GetDatabase().FileExists(this.FileName, this.Folder))
            {
                this.Entries = new Dictionary<string, LocalStorageEntry>();
                this.WriteFile();
                return;
            }

            var fileContent = this.GetDatabase().GetUTF8File(this.FileName, this.Folder);

            if (string.IsNullOrWhiteSpace(fileContent))
            {
                throw new LocalStorageException(
                    $"Database Local storage file at {this.Folder}/{this.FileName} is empty"
                    
                );
            }

            this.Entries = JsonConvert.DeserializeObject<Dictionary<string, LocalStorageEntry>>(
                fileContent
            );

            if (this.Entries == null)
            {
                throw new LocalStorageException(
                    $"Database Local storage file at {this.Folder}/{this.FileName} is corrupted"
                );
            }
        }


        /// <summary>
        /// Serializes the full dictionary and upserts it under the same folder and name, so every
        /// mutation rewrites all entries.
        /// </summary>
        private void WriteFile()
        {
            this.GetDatabase().UpsertUTF8File(
                this.FileName,
                JsonConvert.SerializeObject(this.Entries),
                this.Folder
            );
        }

        /// <summary>
        /// Null until Load; each key maps to its value and public flag.
        /// </summary>
        private Dictionary<string, LocalStorageEntry> Entries;

        private EntriesFeedsManager EntriesFeeds;
        
        private readonly string Folder;
        
        private readonly string FileName;

        private readonly Func<ILiteDatabase> GetDatabase;
        
        private readonly IUserConfig Config;
    }
}
