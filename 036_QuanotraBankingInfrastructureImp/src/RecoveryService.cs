/*
 * Keeps the engine database, the views database and the event store consistent with each other
 * across commits, crashes, backups and restores. A "working" flag file in the Recovery folder
 * marks unfinished work: EnsureConsistentState and Recover raise it, and a successful Commit, a
 * Rollback asked to, or Restore removes it, so a flag still present at start-up triggers Recover.
 * Commit also keeps a commit counter file, which drives Backup, and deletes a last-save checksum
 * file. Backup archives both databases into an event store checkpoint. Recovery replays persisted
 * events into both databases, either from the last event they share or from the start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils.Archive;
using Quanotra.Banking.EventStore;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Infrastructure.Exceptions;
using Quanotra.Banking.Infrastructure.Implementation.Migration;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using LiteDB;
using Quanotra.Banking.Storage.Database;
using Newtonsoft.Json;

namespace Quanotra.Banking.Infrastructure.Implementation
{
    internal class RecoveryService : IRecoveryService
    {
        /// <summary>
        /// Folder name used as the folder argument of every flag call here and in LoadingService;
        /// the constructor creates it.
        /// </summary>
        public const string RecoveryFolder = "Recovery";

        public RecoveryService(InfrastructureContext context)
        {
            this.Context = context;
            this.ShouldCheckBackup = false;
            this.CommitsPath = InterfaceProvider.Provide<IFileSystem>().CombinePath(RecoveryFolder, "commitsno");
            this.LastSavePath = InterfaceProvider.Provide<IFileSystem>().CombinePath(RecoveryFolder, "last-save");
            // Both file paths are relative to the recovery folder and are resolved on each call
            // with the user config passed in. The folder itself is created here with
            // context.Config, before any counter or checksum file is written.
            InterfaceProvider.Provide<IFileSystem>().CreateFolder(context.Config, RecoveryFolder);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Opens one transaction on each database. Both openings are attempted even if the first
        /// fails. Only the first exception is kept and rethrown, and the outer catch wraps it as
        /// "Could not begin command transaction".
        /// </summary>
        public ICommandTransaction BeginTransaction()
        {
            try
            {
                Exception exception = null;

                LiteTransaction engineTransaction = null;
                LiteTransaction viewsTransaction = null;

                try
                {
                    engineTransaction = this.Context.EngineProvider.GetDb().BeginTransaction();
                }
                catch (Exception ex)
                {
                    if (exception == null)
                    {
                        exception = ex;
                    }
                }
                try
                {
                    viewsTransaction = this.Context.ViewsManager.GetDb().BeginTransaction();
                }
                catch (Exception ex)
                {
                    if (exception == null)
                    {
                        exception = ex;
                    }
                }
                if (exception != null)
                {
                    throw exception;
                }

                // Reached only when both openings succeeded, so both transactions of the
                // CommandTransaction are set here.
                return new CommandTransaction(engineTransaction, viewsTransaction);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not begin command transaction", ex);
            }
        }

        /// <summary>
        /// Commits pending events to the event store first, then the two database transactions,
        /// model before views. The event store commit sits outside the try, so its failures
        /// propagate unwrapped. Any failure after it is wrapped in AfterEventStoreCommitException,
        /// which tells callers the events are already committed.
        /// </summary>
        public void Commit(IUserConfig config, ICommandTransaction transaction, Exception testAfterCommitException = null)
        {
            var eventCount = this.Context.EventStore.CommitEvents();
            try
            {
                // Only a commit that stored at least one event counts toward the backup threshold
                // and invalidates the last-save checksum. For example, with a counter of 57 and
                // three events stored, the file becomes 58 and the last-save file is deleted.
                if (eventCount > 0)
                {
                    this.IncrementCommitsNumber(config);

                    this.ResetLastSave(config);

                    this.ShouldCheckBackup = true;
                }

                if (transaction != null)
                {
                    // The cast expects the object that BeginTransaction returned.
                    var ct = transaction as CommandTransaction;

                    ct.ModelTransaction.Commit();

                    // The test exception is thrown between the two commits, so a test can leave
                    // the model committed and the views not, as after a crash at that point.
                    if (testAfterCommitException != null)
                    {
                        throw testAfterCommitException;
                    }

                    ct.ViewsTransaction.Commit();
                }
                else if (testAfterCommitException != null)
                {
                    // Without a transaction the test exception is still thrown, so the wrapping
                    // into AfterEventStoreCommitException can be exercised either way.
                    throw testAfterCommitException;
                }

                // The shrinks and the deletion of the working flag run only after both commits
                // succeed. If anything earlier fails the flag stays, and the next
                // EnsureConsistentState runs a recovery.
                this.Context.EngineProvider.GetDb().Shrink();
                this.Context.ViewsManager.GetDb().Shrink();

                ServiceUtils.Instance.DeleteFlag(config, RecoveryService.RecoveryFolder, "working");

                this.Context.ReleaseChanges();
            }
            catch (Exception ex)
            {
                throw new AfterEventStoreCommitException("Error after having committed event store", ex);
            }
        }

        /// <summary>
        /// Discards context changes and pending events before touching the database transactions.
        /// Both rollbacks are attempted even if the first throws, and the first exception is
        /// rethrown. In that case the working flag is not deleted, even when deleteWorkingFlag is
        /// true.
        /// </summary>
        public void Rollback(IUserConfig config, ICommandTransaction transaction, bool deleteWorkingFlag = false)
        {
            this.Context.AbortChanges();
            this.Context.EventStore.CancelEvents();

            if (transaction != null)
            {
                Exception exception = null;

                var ct = transaction as CommandTransaction;
                try
                {
                    // The null-conditional calls let one side still roll back when the other
                    // transaction is missing.
                    ct.ModelTransaction?.Rollback();
                }
                catch (Exception ex)
                {
                    if (exception == null)
                    {
                        exception = ex;
                    }
                }
                try
                {
                    ct.ViewsTransaction?.Rollback();
                }
                catch (Exception ex)
                {
                    if (exception == null)
                    {
                        exception = ex;
                    }
                }

                if (exception != null)
                {
                    throw exception;
                }
            }

            if (deleteWorkingFlag)
            {
                ServiceUtils.Instance.DeleteFlag(config, RecoveryService.RecoveryFolder, "working");
            }
        }

        /// <summary>
        /// A working flag that already exists means earlier work did not finish, so a recovery from
        /// the last committed event runs. Otherwise the flag is raised now and the stream completes
        /// with no values, and the flag stays set until a Commit or a Rollback with
        /// deleteWorkingFlag clears it.
        /// </summary>
        public IObservable<double> EnsureConsistentState(IUserConfig config)
        {
            return Observable
                .Create<double>(observer =>
                {
                    try
                    {
                        if (ServiceUtils.Instance.FlagExists(config, RecoveryService.RecoveryFolder, "working"))
                        {
                            return this.Recover(config, false)
                                .Subscribe(observer);
                        }
                        else
                        {
                            ServiceUtils.Instance.CreateFlag(config, RecoveryService.RecoveryFolder, "working");

                            return Observable.Empty<double>()
                                .Subscribe(observer);
                        }
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(new Exception("Could not ensure consistent state", ex));
                    }

                    return Disposable.Empty;
                });
        }

        public IObservable<double> Backup(IUserConfig config, bool force = false)
        {
            return Observable
                .Create<double>(observer =>
                {
                    try
                    {
                        // Determines if a backup should be created

                        if (!force && !this.ShouldCheckBackup)
                        {
                            return Observable.Empty<double>()
                                .Subscribe(observer);
                        }
                        // The flag is cleared before the counter is read. After a commit that
                        // stays below the threshold, the counter is not checked again until
                        // another commit with events. Example: with 150 commits recorded no backup
                        // is made; at 200 or more, or with force, it proceeds.
                        this.ShouldCheckBackup = false;

                        // Creates backup if number of commits exceed maximum authorized or if backup
                        // was forced

                        if (!force && this.GetCommitsNumber(config) < RecoveryService.MaxCommitsBeforeBackup)
                        {
                            return Observable.Empty<double>()
                                .Subscribe(observer);
                        }

                        InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::RecoveryService - Creating backup");

                        // The status is set back to Started only on the success path below; on
                        // error it keeps reading Backuping.
                        this.Context.SetStatus("Backuping");

                        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                        var archiver = InterfaceProvider.Provide<IArchiverFactory>().Create(ArchiveFormats.Zip);

                        // Both database backups write into this same temporary folder, which is
                        // later archived as one zip.
                        string tempFolder = fileSystem.GetTemporaryFolder();

                        List<IObservable<double>> observables = new()
                        {
                            this.Context.EngineProvider.Backup(config, tempFolder),
                            this.Context.ViewsManager.Backup(config, tempFolder)
                        };

                        // Progress of the two backups is passed through AggregateProgressions with
                        // the arguments 0 and 0.8. The final 1.0 is emitted only after archiving
                        // and the checkpoint are done.
                        return observables
                            .AggregateProgressions(0, 0.8)
                            .Subscribe(
                                value => observer.OnNext(value),
                                ex => observer.OnError(ex),
                                () =>
                                {
                                    try
                                    {
                                        // Create archive from temp folder

                                        using (MemoryStream archive = new())
                                        {
                                            // The archive exists only in memory and is handed to
                                            // TakeCheckpoint with the model version this build
                                            // supports. It is disposed when the using block ends.
                                            archiver.Archive(tempFolder, archive);

                                            // Take event store checkpoint

                                            this.Context.EventStore.TakeCheckpoint(config, archive, Versioning.Instance.SupportedModelVersion);
                                        }

                                        // Reset commits number to 0

                                        this.ResetCommitsNumber(config);

                                        // Delete temporary folder

                                        try
                                        {
                                            // The commit counter was reset only after the
                                            // checkpoint was taken, so a failed checkpoint leaves
                                            // the counter unchanged for the next attempt. A
                                            // failure to delete the temporary folder is only
                                            // logged and does not fail the backup.
                                            if (fileSystem.FolderExists(config, tempFolder))
                                            {
                                                fileSystem.DeleteFolder(config, tempFolder);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::RecoveryService - Error deleting temporary folder during backup");
                                            InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                                        }

                                        observer.OnNext(1.0);

                                        // Release memory

                                        Quanotra.Banking.Base.Extensions.MemoryExtensions.ForceMemoryReleaseAsync(
                                            ex => InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not force async memory release"),
                                            10000);

                                        this.Context.SetStatus("Started");

                                        observer.OnCompleted();
                                    }
                                    catch (Exception ex)
                                    {
                                        observer.OnError(new Exception("Could not create backup", ex));
                                    }
                                });
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(new Exception("Could not create backup", ex));
                    }

                    return Disposable.Empty;
                })
                .ThrottleEx(TimeSpan.FromMilliseconds(RecoveryService.MaxCommitsBeforeBackup));
        }

        /// <summary>
        /// Runs either a full replay of every event or an incremental one from the last common
        /// event. Before any replay it raises the working flag and deletes the last-save checksum.
        /// The flag is not deleted here; it stays until a later Commit or Rollback clears it. A
        /// BankingException reaches the subscriber as it is; any other error is wrapped as "Could
        /// not recover".
        /// </summary>
        public IObservable<double> Recover(IUserConfig config, bool forceReplayAllEvents)
        {
            return Observable
                .Create<double>(observer =>
                {
                    try
                    {
                        InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::RecoveryService - Recovering");

                        // Set status to Recovering

                        this.Context.SetStatus("Recovering");

                        // Mark as working

                        ServiceUtils.Instance.CreateFlag(config, RecoveryService.RecoveryFolder, "working");

                        // Reset last save

                        this.ResetLastSave(config);

                        // Emitted right away, so subscribers see progress before the first
                        // replayed event.
                        observer.OnNext(0.01);

                        // Recover depending on force flag
                        (forceReplayAllEvents ? this.RecoverAllEvents(config) : this.RecoverFromLastCommittedEvent(config))
                            .Subscribe(
                                value => observer.OnNext(value),
                                ex =>
                                {
                                    if (ex is BankingException)
                                    {
                                        observer.OnError(ex);
                                    }
                                    else
                                    {
                                        observer.OnError(new Exception("Could not recover", ex));
                                    }
                                },
                                () =>
                                {
                                    try
                                    {
                                        observer.OnNext(1.0);

                                        // Release memory

                                        Quanotra.Banking.Base.Extensions.MemoryExtensions.ForceMemoryReleaseAsync(
                                            ex => InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not force async memory release"),
                                            10000);

                                        // The status returns to Started only on success; on error
                                        // it stays Recovering.
                                        this.Context.SetStatus("Started");

                                        observer.OnCompleted();
                                    }
                                    catch (Exception ex)
                                    {
                                        if (ex is BankingException)
                                        {
                                            observer.OnError(ex);
                                        }
                                        else
                                        {
                                            observer.OnError(new Exception("Could not recover", ex));
                                        }
                                    }
                                });
                    }
                    catch (Exception ex)
                    {
                        if (ex is BankingException)
                        {
                            observer.OnError(ex);
                        }
                        else
                        {
                            observer.OnError(new Exception("Could not recover", ex));
                        }
                    }

                    return Disposable.Empty;
                })
                .ThrottleEx(TimeSpan.FromMilliseconds(RecoveryService.MaxCommitsBeforeBackup))
                .CombineWithMemoryRelease(
                    ex => InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not force async memory release"),
                    5000);
        }

        public IObservable<double> Restore(IUserConfig config, string folder, int storeVersion)
        {
            return Observable
                .Create<double>(observer =>
                {
                    try
                    {
                        // Restore recovery state and delete "working" flag

                        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                        // The counter saved beside the backup is looked up as
                        // folder/Recovery_commitsno. If that file is absent, the local counter
                        // file is deleted, GetCommitsNumber then returns 0, and the next backup
                        // waits for a full 200 commits.
                        var folderPath = fileSystem.CombinePath(folder, $"{RecoveryService.RecoveryFolder}_commitsno");
                        ServiceUtils.Instance.DeleteFlag(config, RecoveryService.RecoveryFolder, "working", false);

                        // Reset last save

                        this.ResetLastSave(config);

                        // Restore number of commits

                        if (fileSystem.FileExists(config, folderPath))
                        {
                            fileSystem.CopyFile(config, folderPath, this.CommitsPath);
                        }
                        else
                        {
                            fileSystem.DeleteFile(config, this.CommitsPath);
                        }

                        // Restore reports no intermediate progress: it emits 1.0 once and
                        // completes.
                        observer.OnNext(1.0);
                        observer.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }

                    return Disposable.Empty;
                });
        }

        /// <summary>
        /// Returns null both when no last-save file exists and when reading it fails, so callers
        /// cannot tell the two cases apart; the error is only logged.
        /// </summary>
        public byte[] GetLastSaveChecksum(IUserConfig config)
        {
            try
            {
                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                var fileReader = InterfaceProvider.Provide<IFileReader>();

                if (fileSystem.FileExists(config, this.LastSavePath))
                {
                    return fileReader.ReadBytes(config, this.LastSavePath);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Could not reset last save checksum");
                InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);

                return null;
            }
        }

        /// <summary>
        /// The stored checksum lasts only until the next commit with events, recovery or restore,
        /// since each of these deletes the file.
        /// </summary>
        public void SetLastSaveChecksum(IUserConfig config, byte[] checksum)
        {
            InterfaceProvider.Provide<IFileWriter>().Write(config, this.LastSavePath, checksum);
        }

        /// <summary>
        /// Replays persisted events into both databases. A null or blank id forces a full replay
        /// from commit 0 with no event number. Otherwise the id is split into its commit number and
        /// event number, and retrieval starts from that point. Notifications are suspended with
        /// AvoidNotify first, and EnsureNotify runs on every ending, success or error.
        /// </summary>
        public IObservable<double> ReplayEvents(IUserConfig config, string lastCommonCommittedEventId)
        {
            return Observable
                .Create<double>(observer =>
                {
                    try
                    {
                        // Avoid notify

                        this.Context.AvoidNotify();

                        // Determine is recovering mode must be forced

                        var forceReplay = String.IsNullOrWhiteSpace(lastCommonCommittedEventId);

                        // Query events

                        int eventNo = 0;
                        int? committedEventNo = null;

                        if (!forceReplay)
                        {
                            var comps = EventStoreIdExtensions.DecomposeEvtId(lastCommonCommittedEventId);
                            eventNo = (int)comps.commitNo;
                            committedEventNo = comps.evtNo;
                        }

                        // Each persisted event is mapped to its own ReplayEvent stream with the
                        // same forceReplay flag, and the streams are combined by
                        // AggregateProgressions.
                        var observables = this.Context.EventStore
                            .RetrievePersistedEvents(eventNo, committedEventNo)
                            .Select(item => this.ReplayEvent(config, item.Item1, item.Item2, forceReplay));

                        return observables
                            .AggregateProgressions(0)
                            .Subscribe(
                                value => observer.OnNext(value),
                                ex =>
                                {
                                    // If EnsureNotify fails while an error is being handled, its
                                    // exception is only logged as a crash and the original replay
                                    // error is still reported.
                                    try
                                    {
                                        // Ensure notifications & user databases are in sync

                                        this.Context.EnsureNotify(config);

                                        observer.OnError(ex);
                                    }
                                    catch (Exception ex2)
                                    {
                                        InterfaceProvider.Provide<ILogger>().WriteCrash(ex2, "Notifications ensuring error");

                                        observer.OnError(ex);
                                    }
                                },
                                () =>
                                {
                                    try
                                    {
                                        // Perform working data shrink if full recover

                                        if (forceReplay)
                                        {
                                            // Shrink operations are queued only after a full
                                            // replay, never after an incremental one.
                                            this.Context.EngineProvider.GetDb().AddShrinkOperation();
                                            this.Context.ViewsManager.GetDb().AddShrinkOperation();
                                        }

                                        // Ensure notifications & user databases are in sync

                                        this.Context.EnsureNotify(config);

                                        observer.OnCompleted();
                                    }
                                    catch (Exception ex)
                                    {
                                        // On the success path, a failure of EnsureNotify becomes
                                        // the stream error.
                                        observer.OnError(ex);
                                    }
                                });
                    }
                    catch (Exception ex)
                    {
                        // Errors thrown before the replay starts get the same handling:
                        // notifications are re-synced and the original error is reported.
                        try
                        {
                            // Ensure notifications & user databases are in sync

                            this.Context.EnsureNotify(config);

                            observer.OnError(ex);
                        }
                        catch (Exception ex2)
                        {
                            InterfaceProvider.Provide<ILogger>().WriteCrash(ex2, "Notifications ensuring error");

                            observer.OnError(ex);
                        }
                    }

                    return Disposable.Empty;
                });
        }

        /// <summary>
        /// Finds the newest event that the event store, the engine database and the views database
        /// all have, and replays only what follows it. It falls back to RecoverAllEvents in three
        /// cases: no common id can be computed, the common id comes before the first event not yet
        /// in a backup, or the replay fails with an exception that IsCommonException does not
        /// match.
        /// </summary>
        public IObservable<double> RecoverFromLastCommittedEvent(IUserConfig config)
        {
            return Observable
                .Create<double>(observer =>
                {
                    // Declared outside the try so the fallback log messages can show it. It is
                    // still empty if the failure came before it was computed.
                    string lastCommonCommittedEventId = "";

                    try
                    {
                        var lastEventStoreEvt = this.Context.EventStore.GetLastEventId();
                        var lastEngineEvt = this.Context.EngineProvider.GetDb().GetEvtId();
                        var lastViewEvt = this.Context.ViewsManager.GetDb().GetEvtId();

                        lastCommonCommittedEventId = EventStoreIdExtensions.ComputeMinimalCommonEventId(lastEventStoreEvt, new List<string>()
                           {
                            lastEngineEvt,
                            lastViewEvt
                           });


                        var firstNonBackupedEventId = this.Context.EventStore.GetFirstNonBackupedEventId();

                        if (String.IsNullOrWhiteSpace(lastCommonCommittedEventId))
                        {
                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::RecoveryService - Cannot compute last common committed event, performing full recover\nEventStore: {0}\nModel: {1}\nViews: {2}", lastEventStoreEvt.EnsureNull() ?? "-", lastEngineEvt.EnsureNull() ?? "-", lastViewEvt.EnsureNull() ?? "-");

                            return this.RecoverAllEvents(config)
                                .Subscribe(observer);
                        }
                        else if (!String.IsNullOrWhiteSpace(firstNonBackupedEventId) && EventStoreIdExtensions.CompareToEventId(lastCommonCommittedEventId, firstNonBackupedEventId) < 0)
                        {
                            // Reached when CompareToEventId returns below 0, meaning the common
                            // event comes before firstNonBackupedEventId; replay then starts over
                            // from nothing instead of from the common event.
                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::RecoveryService - Last common committed event ({0}) is less than first non backuped event ({1}), performing full recover", lastCommonCommittedEventId, firstNonBackupedEventId);

                            return this.RecoverAllEvents(config)
                                .Subscribe(observer);
                        }

                        InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::RecoveryService - Last common committed event is {0}", lastCommonCommittedEventId);

                        // Start replay
                        return this.ReplayEvents(config, lastCommonCommittedEventId)
                            .Catch<double, Exception>(ex =>
                            {
                                // Errors matched by IsCommonException are passed on unchanged;
                                // only other errors lead to the full recover.
                                if (this.IsCommonException(config, ex))
                                {
                                    return Observable
                                        .Throw<double>(ex);
                                }

                                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::RecoveryService - Could not recover from last common committed event {0}", lastCommonCommittedEventId);
                                InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::RecoveryService - Performing full recover");

                                return this.RecoverAllEvents(config);
                            })
                            .Subscribe(observer);
                    }
                    catch (Exception ex)
                    {
                        if (this.IsCommonException(config, ex))
                        {
                            observer.OnError(ex);
                        }
                        else
                        {
                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::RecoveryService - Could not recover from last common committed event {0}", lastCommonCommittedEventId);
                            InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::RecoveryService - Performing full recover");

                            // Errors from this fallback full recover reach the observer as they
                            // are; there is no further fallback.
                            return this.RecoverAllEvents(config)
                                .Subscribe(observer);
                        }
                    }

                    return Disposable.Empty;
                });
        }

        /// <summary>
        /// Clears both databases and replays every persisted event with forceReplay true. The
        /// weights 0.05, 0.1 and 1 are passed to AggregateProgressions in the order of the list.
        /// </summary>
        private IObservable<double> RecoverAllEvents(IUserConfig config)
        {
            return Observable
                .Create<double>(observer =>
                {
                    try
                    {
                        return new List<IObservable<double>>()
                        {
                            this.Context.EngineProvider.Clear(config),
                            this.Context.ViewsManager.Clear(config),
                            this.ReplayEvents(config, null)
                        }.AggregateProgressions(0, new double[] { 0.05, 0.1, 1 })
                        .Subscribe(observer);
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }
                    return Disposable.Empty;
                });
        }

        /// <summary>
        /// Applies one event to the engine database and then to the views database. A
        /// CheckpointRetrieved event is handled separately: both databases are recovered from the
        /// temporary folder the event carries, the folder is deleted, and the method returns
        /// without calling OnEvent. An error that is not a BankingException is wrapped, with the
        /// event serialized to JSON in the message.
        /// </summary>
        private IObservable<double> ReplayEvent(IUserConfig config, string evtId, IDomainEvent evt, bool forceReplay)
        {
            return Observable
                .Create<double>(observer =>
                {
                    try
                    {
                        InterfaceProvider.Provide<ILogger>().WriteLine(config, "Replaying event {0} ({1})", evt.Type, evtId);

                        // Handle special commands

                        if (evt.Type == "CheckpointRetrieved")
                        {
                            var fileSystem = InterfaceProvider.Provide<IFileSystem>();

                            var crEvt = evt as ICheckpointRetrieved;

                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::RecoveryService - Starting handling CheckpointTaken event");

                            List<IObservable<double>> observables = new()
                            {
                                this.Context.EngineProvider.Recover(config, crEvt.TempFolder),
                                this.Context.ViewsManager.Recover(config, crEvt.TempFolder)
                            };

                            return observables
                                .AggregateProgressions(0, 0.9)
                                .Subscribe(
                                    value => observer.OnNext(value),
                                    ex => observer.OnError(ex),
                                    () =>
                                    {
                                        try
                                        {
                                            // Delete temporary folder

                                            if (fileSystem.FolderExists(config, crEvt.TempFolder))
                                            {
                                                fileSystem.DeleteFolder(config, crEvt.TempFolder);
                                            }

                                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::RecoveryService - CheckpointTaken event handled");

                                            observer.OnNext(1.0);
                                            observer.OnCompleted();
                                        }
                                        catch (Exception ex)
                                        {
                                            observer.OnError(ex is BankingException ? ex : new Exception($"error replaying event: {JsonConvert.SerializeObject(evt)}", ex));
                                        }
                                    });
                        }

                        // Apply event
                        this.Context.EngineProvider.OnEvent(evtId, evt, config.Url, config.UserData, forceReplay);
                        // OnEvent receives the user's Url and UserData and the forceReplay flag of
                        // the whole replay. If the engine call throws, the views call is skipped.
                        this.Context.ViewsManager.OnEvent(evtId, evt, config.Url, config.UserData, forceReplay);

                        observer.OnNext(1.0);
                        observer.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex is BankingException ? ex : new Exception($"error replaying event: {JsonConvert.SerializeObject(evt)}", ex));
                    }

                    return Disposable.Empty;
                });
        }

        /// <summary>
        /// The counter is stored as decimal text, so a file holding 57 is rewritten as 58.
        /// </summary>
        private void IncrementCommitsNumber(IUserConfig config)
        {
            this.SetCommitsNumber(config, this.GetCommitsNumber(config) + 1);
        }

        private void ResetCommitsNumber(IUserConfig config)
        {
            this.SetCommitsNumber(config, 0);
        }

        /// <summary>
        /// A missing file, or text that does not parse as an int, counts as 0, so a damaged counter
        /// only postpones the next backup.
        /// </summary>
        private int GetCommitsNumber(IUserConfig config)
        {
            IFileReader fileReader = InterfaceProvider.Provide<IFileReader>();
            IFileSystem fileSystem = InterfaceProvider.Provide<IFileSystem>();

            if (!fileSystem.FileExists(config, this.CommitsPath))
            {
                return 0;
            }
            try
            {
                return int.Parse(fileReader.ReadBytes(config, this.CommitsPath).ToUTF8String());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private void SetCommitsNumber(IUserConfig config, int commitsNumber)
        {
            IFileWriter fileWriter = InterfaceProvider.Provide<IFileWriter>();

            // With append false the whole file is replaced, so it only ever holds the latest
            // number.
            fileWriter.Write(config, this.CommitsPath, commitsNumber.ToString(), append: false);
        }

        private void ResetLastSave(IUserConfig config)
        {
            IFileSystem fileSystem = InterfaceProvider.Provide<IFileSystem>();

            if (fileSystem.FileExists(config, this.LastSavePath))
            {
                fileSystem.DeleteFile(config, this.LastSavePath);
            }
        }

        /// <summary>
        /// Decides which errors RecoverFromLastCommittedEvent passes on instead of falling back to
        /// a full replay. config may be null; the Dropbox check then receives a null path.
        /// </summary>
        private bool IsCommonException(IUserConfig config, Exception ex)
        {
            return ex.IsDataNotFound()
                || ex.IsDropboxDetected(config?.DataPath)
                || ex.IsConflictingSoftwareDetected()
                || ex.IsDataAlreadyAccessed()
                || ex.IsDataCorrupted()
                || ex.IsDataAccessDenied()
                || ex.IsFullDiskError();
        }

        private readonly InfrastructureContext Context;

        // Info about commits

        private const int MaxCommitsBeforeBackup = 200;
        private readonly string CommitsPath;
        private readonly string LastSavePath;

        /// <summary>
        /// Set only by a Commit that stored events, and cleared by every Backup call that gets past
        /// the first check, forced or not.
        /// </summary>
        private bool ShouldCheckBackup;
    }
}
