/*
 * Keeps a string key-value store in memory and mirrors it as a JSON file at a given path, with
 * file-level transactions. BeginTransaction only sets a flag. The first Set or Remove inside a
 * transaction backs up the dictionary, copies the file to the same path with '~' appended, and
 * sends later writes there. The outermost Commit moves the '~' file over the original, while the
 * outermost Rollback restores the backed-up entries and deletes the '~' file; inner calls only
 * adjust a nesting counter. Public changes are fed immediately, whether or not a transaction is
 * open, and Changes exposes them per key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Linq;
using System.Threading;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.LocalStorage;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Exceptions;
using Quanotra.Banking.Storage.Log;
using Newtonsoft.Json;


namespace Quanotra.Banking.Storage.Implementation.LocalStorage
{
    internal class TransactableLocalStorage : ITransactableLocalStorage
    {
        /// <summary>
        /// Starts outside any transaction with FilePath equal to the fixed original path. Entries
        /// and EntriesFeeds stay null until Load.
        /// </summary>
        public TransactableLocalStorage(IUserConfig config, string filePath)
        {
            this.FilePath = filePath;
            this.Config = config;
            this.OrigFilePath = filePath;
            this.IsTransaction = false;
            this.NestedTransactionsCounter = 0;
            this.HaveTransactedFilesBeenWritten = false;
        }

        /// <summary>
        /// Resetting first drops any transaction state and points FilePath back at the original
        /// file, so both the existence check and the load use that file. With shouldExist false, a
        /// missing file is created empty by LoadEntries.
        /// </summary>
        public void Load(bool shouldExist)
        {
            this.ResetTransaction();

            if (shouldExist && !InterfaceProvider.Provide<IFileSystem>().FileExists(null, this.FilePath))
            {
                throw new LocalStorageException(
                    string.Format("Local storage file at {0} should exist but does not", this.FilePath)
                );
            }

            InterfaceProvider.Provide<ILogger>()
                .WriteLine(
                    this.Config,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Storage::Storage - Creating local storage located at {0}",
                        this.FilePath
                    )
                );
            this.EntriesFeeds = new EntriesFeedsManager();
            this.LoadEntries();
        }


        /// <summary>
        /// Forgets the transaction and deletes the original file if it exists. The in-memory
        /// entries are kept and any '~' file stays in place; a later Load starts from a new empty
        /// file.
        /// </summary>
        public void Reset()
        {
            this.ResetTransaction();

            var app = InterfaceProvider.Provide<IFileSystem>();

            if (app.FileExists(null, this.FilePath))
            {
                app.DeleteFile(null, this.FilePath);
            }
        }


        /// <summary>
        /// Nested begins only raise the counter. The outermost begin clears the written flag, so no
        /// backup or copy happens until the first Set or Remove.
        /// </summary>
        public void BeginTransaction()
        {
            if (this.IsTransaction)
            {
                this.NestedTransactionsCounter++;
                return;
            }

            this.IsTransaction = true;
            this.HaveTransactedFilesBeenWritten = false;
        }

        /// <summary>
        /// Inner commits only decrement the counter. The outermost commit leaves the transaction
        /// and restores the original path, and moves the '~' file onto the original only if a write
        /// happened. For example, with Begin, Begin, Set, Commit, Commit, the first commit takes
        /// the counter from 1 to 0 and the second performs the move.
        /// </summary>
        public void Commit()
        {
            if (this.NestedTransactionsCounter > 0)
            {
                this.NestedTransactionsCounter--;
                return;
            }

            this.IsTransaction = false;

            var origFilePath = this.FilePath;

            // replace Orig by the new file and remove the transacted file
            this.FilePath = this.OrigFilePath;

            if (this.HaveTransactedFilesBeenWritten)
            {
                this.HaveTransactedFilesBeenWritten = false;

                var app = InterfaceProvider.Provide<IFileSystem>();
                app.MoveFile(this.Config, origFilePath, this.FilePath);
            }
        }

        /// <summary>
        /// Nesting is counted the same way as in Commit, so an inner Rollback only decrements and
        /// discards nothing. For example, Begin, Begin, Set, Rollback, Commit keeps the Set,
        /// because the outermost call is a Commit.
        /// </summary>
        public void Rollback()
        {
            if (this.NestedTransactionsCounter > 0)
            {
                this.NestedTransactionsCounter--;
                return;
            }

            this.IsTransaction = false;

            var transactedFilePath = this.FilePath;

            // reset to Orig
            this.FilePath = this.OrigFilePath;

            if (this.HaveTransactedFilesBeenWritten)
            {
                this.HaveTransactedFilesBeenWritten = false;

                // restore the entries to the previous state and remove the transacted file
                this.Entries = this.OrigEntries.Duplicate();

                var app = InterfaceProvider.Provide<IFileSystem>();
                if (app.FileExists(this.Config, transactedFilePath))
                {
                    app.DeleteFile(this.Config, transactedFilePath);
                }
            }
        }

        /// <summary>
        /// ResetTransaction points back to the original path without moving or deleting a pending
        /// '~' file. Errors are logged as crashes and not rethrown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.ResetTransaction();
                this.Entries?.Clear();
                this.EntriesFeeds?.Dispose();
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>()
                    .WriteCrash(ex, "Could not dispose local storage");
            }
        }

        /// <summary>
        /// The transaction switch runs before any other check, so even a Set of null on an absent
        /// key inside a transaction creates the backup and the '~' copy. A null value then becomes
        /// a Remove.
        /// </summary>
        public void Set(
            string sourceEndpoint,
            Dictionary<string, string> userData,
            string key,
            string value,
            bool isPublic
        )
        {
            this.TrySetTransactedFilesAsWritten();

            if (value == null)
            {
                this.Remove(sourceEndpoint, userData, key);
                return;
            }

            if (this.Entries.ContainsKey(key))
            {
                var oldValue = this.Entries[key].Value;
                // Update returns a new entry, so the public flag of this call decides whether a
                // change is fed. A private entry turned public reports its former private value as
                // the old value.
                this.Entries[key] = this.Entries[key].Update(value, isPublic);

                // During a transaction that has written, FilePath is the '~' copy, so the original
                // file stays untouched until Commit.
                InterfaceProvider.Provide<IFileWriter>()
                    .Write(null, this.FilePath, JsonConvert.SerializeObject(this.Entries), false);

                if (this.Entries[key].IsPublic)
                {
                    this.EntriesFeeds.SetForwarding(sourceEndpoint, userData);
                    this.EntriesFeeds.Feed(new Tuple<string, string, string>(key, oldValue, value));
                }

                return;
            }

            this.Entries.Add(key, new LocalStorageEntry(value, isPublic));
            InterfaceProvider.Provide<IFileWriter>()
                .Write(null, this.FilePath, JsonConvert.SerializeObject(this.Entries), false);

            if (isPublic)
            {
                this.EntriesFeeds.SetForwarding(sourceEndpoint, userData);
                this.EntriesFeeds.Feed(new Tuple<string, string, string>(key, null, value));
            }
        }

        /// <summary>
        /// Like Set, switches to the transacted file before checking the key. A missing key then
        /// returns with no write. The value and flag are read before removal so the feed gets the
        /// old value.
        /// </summary>
        public void Remove(
            string sourceEndpoint,
            Dictionary<string, string> userData,
            string key
        )
        {
            this.TrySetTransactedFilesAsWritten();

            if (!this.Entries.ContainsKey(key))
            {
                return;
            }

            var oldValue = this.Entries[key].Value;
            var isPublic = this.Entries[key].IsPublic;
            this.Entries.Remove(key);

            InterfaceProvider.Provide<IFileWriter>()
                .Write(null, this.FilePath, JsonConvert.SerializeObject(this.Entries), false);

            if (isPublic)
            {
                this.EntriesFeeds.SetForwarding(sourceEndpoint, userData);
                this.EntriesFeeds.Feed(new Tuple<string, string, string>(key, oldValue, null));
            }
        }


        /// <summary>
        /// A missing key gives null even with onlyPublic; an existing private entry requested with
        /// onlyPublic throws.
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
                        key
                    ));
            }

            return this.Entries[key].Value;
        }

        /// <summary>
        /// Only changes to this key reach the subscriber, throttled by 50 ms so a burst arrives as
        /// its last change. The result is flattened to old and new values.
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
        /// Copies whatever file FilePath currently points at. Inside a transaction that has
        /// written, that is the '~' file, so the saved copy includes uncommitted changes. A missing
        /// file copies nothing but still reports 1 and completion.
        /// </summary>
        public IObservable<double> SaveTo(IUserConfig config, string folder, string name)
        {
            return Observable.Create<double>(
                observer =>
                {
                    try
                    {
                        var fileSystem = InterfaceProvider.Provide<IFileSystem>();

                        var destPath = fileSystem.CombinePath(
                            new[] {folder, name}
                        );

                        if (fileSystem.FileExists(config, this.FilePath))
                        {
                            fileSystem.CopyFile(config, this.FilePath, destPath);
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


        public IObservable<double> RestoreFrom(IUserConfig config, string folder, string name, bool clearIfNotFound = true)
        {
            return Observable.Create<double>(
                observer =>
                {
                    try
                    {
                        // Ends any transaction first, so a pending '~' file is left behind and the
                        // copy below overwrites the original path.
                        this.ResetTransaction();

                        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                        var sourcePath = fileSystem.CombinePath(
                            new[] {folder, name}
                        );

                        if (fileSystem.FileExists(config, sourcePath))
                        {
                            // After the copy the entries are reloaded. The observer completes
                            // before NotifyAll feeds every public entry as an addition.
                            fileSystem.CopyFile(config, sourcePath, this.FilePath);
                            this.LoadEntries();

                            observer.OnNext(1);
                            observer.OnCompleted();

                            this.NotifyAll(config.Url, config.UserData);
                        }
                        else if (clearIfNotFound)
                        {
                            // The observer is handed to Clear's observable, so it receives Clear's
                            // completion or error rather than the value 1 sent by the other
                            // branches.
                            this.Clear(config).Subscribe(observer);
                        }
                        else
                        {
                            // A missing source with clearIfNotFound false leaves the entries and
                            // the file unchanged but still reports success.
                            observer.OnNext(1);
                            observer.OnCompleted();
                        }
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
                        // Leaves any transaction first, so the empty dictionary is written to the
                        // original file even if a transaction was open.
                        this.ResetTransaction();
                        // Subscribers of public keys are told each removed value, reported as
                        // removals with a null new value.
                        var removedEntries = new List<KeyValuePair<string, LocalStorageEntry>>(this.Entries);
                        // The snapshot above exists because this same dictionary is emptied here
                        // before the loop reads removed entries.
                        this.Entries.Clear();
                        InterfaceProvider.Provide<IFileWriter>()
                            .Write(null, this.FilePath, JsonConvert.SerializeObject(this.Entries), false);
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
        /// Feeds each public entry as an addition with a null old value. Nothing is written.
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
        /// When the file is missing, the store starts empty and writes {} there. Whitespace-only
        /// content and JSON that deserializes to null throw LocalStorageException, while malformed
        /// JSON fails inside JsonConvert.
        /// </summary>
        private void LoadEntries()
        {
            var app = InterfaceProvider.Provide<IFileSystem>();
            if (!app.FileExists(null, this.FilePath))
            {
                this.Entries = new Dictionary<string, LocalStorageEntry>();

                InterfaceProvider.Provide<IFileWriter>()
                    .Write(null, this.FilePath, JsonConvert.SerializeObject(this.Entries), false);
                return;
            }

            var fileContent = InterfaceProvider.Provide<IFileReader>().Read(null, this.FilePath);

            if (string.IsNullOrWhiteSpace(fileContent))
            {
                throw new LocalStorageException(
                    $"Local storage file at {this.FilePath} is empty"
                );
            }

            this.Entries = JsonConvert.DeserializeObject<Dictionary<string, LocalStorageEntry>>(
                fileContent
            );

            if (this.Entries == null)
            {
                throw new LocalStorageException(
                    $"Local storage file at {this.FilePath} is corrupted"
                );
            }
        }


        /// <summary>
        /// This method resets the transaction state so we are no longer in transaction.
        /// WARNING: it does not touch the files, so the caller has to ensure
        /// the files are already in correct state or has to set them after the reset
        /// has been performed. This method is meant to be used to force cleaning the transactable state.
        /// </summary>
        private void ResetTransaction()
        {
            this.IsTransaction = false;
            this.NestedTransactionsCounter = 0;
            this.HaveTransactedFilesBeenWritten = false;
            this.FilePath = this.OrigFilePath;
            // The backup is dropped together with the written flag, so a Rollback after a reset
            // never looks for OrigEntries.
            this.OrigEntries = null;
        }

        /// <summary>
        /// This method sets the transacted file as written,
        /// this means basically that we are inside a transaction, and
        /// the transacted file exists, so if we need to rollback
        /// we are going to remove the transacted file and restore the original entries.
        /// </summary>
        private void TrySetTransactedFilesAsWritten()
        {
            if (!this.IsTransaction || this.HaveTransactedFilesBeenWritten)
            {
                return;
            }

            this.HaveTransactedFilesBeenWritten = true;

            // There is one fixed transacted path per storage file; for example, data.json becomes
            // data.json~.
            this.FilePath = this.OrigFilePath + "~";

            // backup entries
            this.OrigEntries = this.Entries.Duplicate();

            // copy original file into ~ files
            var app = InterfaceProvider.Provide<IFileSystem>();
            // The backup and the copy happen before the caller's write, so the '~' file starts as
            // the committed state and only later writes diverge from it.
            app.CopyFile(this.Config, this.OrigFilePath, this.FilePath);
        }

        private Dictionary<string, LocalStorageEntry> Entries;
        /// <summary>
        /// Backup taken at the first write of a transaction; a reset sets it to null.
        /// </summary>
        private Dictionary<string, LocalStorageEntry> OrigEntries;

        private EntriesFeedsManager EntriesFeeds;

        /// <summary>
        /// Either OrigFilePath, or OrigFilePath with '~' appended while a transaction has written.
        /// </summary>
        private string FilePath;

        private bool IsTransaction;
        private bool HaveTransactedFilesBeenWritten;

        /// <summary>
        /// Counts begins beyond the outermost one; 0 means the next Commit or Rollback ends the
        /// transaction.
        /// </summary>
        private int NestedTransactionsCounter;

        private readonly string OrigFilePath;

        private readonly IUserConfig Config;
    }
}
