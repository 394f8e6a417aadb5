/*
 * Stores banking domain events in a SQLite database through NEventStore and keeps one stream open:
 * EmitEvent queues events, and CommitEvents writes them, then passes each one, with a computed id,
 * to the feeds manager for live subscribers. An id combines a commit sequence with the checkpoint
 * offset held in StreamInfo, so numbering continues across checkpoints. TakeCheckpoint moves the
 * current database aside as a zipped backup named by its commit range, and starts a new database
 * that holds a checkpoint event and a snapshot. RetrievePersistedEvents reads only the current
 * database for recent positions, or the backups in order followed by the current one for older
 * positions. Save, Restore, Migrate and TakeCheckpoint close the store, copy or replace the file,
 * and reopen it with the private Load; Load must run before any member that touches the stream.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils.Archive;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.EventStore.ES;
using Quanotra.Banking.EventStore.Exceptions;
using Quanotra.Banking.EventStore.Implementation.Events;
using Quanotra.Banking.EventStore.Implementation.ES.Diffs;
using Quanotra.Banking.Model;
using Quanotra.Banking.Model.Save;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using Microsoft.Data.Sqlite;
using NEventStore;
using NEventStore.Persistence.Sql.SqlDialects;
using NEventStore.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;

namespace Quanotra.Banking.EventStore.Implementation.ES
{
    internal class EventStore : IEventStore, IDisposable
    {
        /// <summary>
        /// The single open stream for the store's stream id. It is replaced on every Load and is
        /// null until the first Load succeeds.
        /// </summary>
        private IEventStream EventsStream;
        private IStoreEvents EventsStore;
        /// <summary>
        /// Created only by Load(true), so the reloads done by TakeCheckpoint, Save, Restore and
        /// Migrate keep the same feeds and their subscribers.
        /// </summary>
        private EventFeedsManager EventFeeds;
        /// <summary>
        /// Read from the database on each Load. CheckpointOffset is added to the local commit
        /// sequence to give global event ids, and it grows at each checkpoint by the number of
        /// commits moved into the backup.
        /// </summary>
        private EventsStreamInfo StreamInfo;
        /// <summary>
        /// Relative to the user's configured storage; ValidPath resolves it to a real path before
        /// any SQLite access.
        /// </summary>
        private readonly string Path;
        private readonly IUserConfig Config;

        /// <summary>
        /// Only makes sure the events folder exists; the database itself is not opened until Load
        /// is called.
        /// </summary>
        public EventStore(IUserConfig config)
        {
            var fileManager = InterfaceProvider.Provide<IFileSystem>();

            if (fileManager.FolderExists(config, EventStoreFolder) == false)
            {
                fileManager.CreateFolder(config, EventStoreFolder);
            }

            this.Config = config;
            this.Path = fileManager.CombinePath(EventStoreFolder, "EventStore.db");
        }
        public bool Load()
        {
            // The public entry point also creates a fresh feeds manager, unlike the internal
            // reloads.
            return this.Load(loadFeeder: true);
        }

        public int CommitEvents()
        {
            var factory = InterfaceProvider.Provide<IDomainEventFactory>();
            // The whole commit runs under the recover wrapper for the resolved database path, and
            // the wrapper returns the lambda's count.
            Int32 evtCommit = SQLiteEventStoreExtensions.PerformActionWithRecover(this.Config, ValidPath(), () =>
            {
                //---------------------------------
                // IMPORTANT NOTICE :
                // events MUST be jsonified *BEFORE* committing
                var events = this.EventsStream.UncommittedEvents.Select(evtMessage => evtMessage.Body as IDomainEvent).ToList();
                // The typed events were captured in the list above because this loop replaces each
                // Body with its JSON string, and the feeds further down need the original objects.
                foreach (var eventMessage in this.EventsStream.UncommittedEvents)
                {
                    eventMessage.Body = factory.ExportToJson(eventMessage.Body as IDomainEvent);
                }
                // The count is read before CommitChanges, because committing moves the events out
                // of the uncommitted list.
                int commitSize = this.EventsStream.UncommittedEvents.Count;
                this.EventsStream.CommitChanges(System.Guid.NewGuid());

                string lastEventSequenceNumber = null;
                events.ForEach((IDomainEvent evt, int index) =>
                {
                    // CommitSequence already names the new commit here. With offset 40 and a
                    // commit that becomes sequence 3, the second event gets ComputeEvtId(43, 1).
                    // This is the same id that EmitEvent predicted when the event was queued.
                    var newEvtId = EventStoreIdExtensions.ComputeEvtId(this.EventsStream.CommitSequence + this.StreamInfo.CheckpointOffset, index);
                    lastEventSequenceNumber = newEvtId;
                    InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "Storage::EventStore - Event with id {0} and type {1} emitted", newEvtId, evt.Type);
                    this.EventFeeds?.Feed(new Tuple<string, IDomainEvent>(newEvtId, evt));
                });
                // When nothing was pending, the id stays null and the stored last sequence number
                // is left unchanged.
                if (string.IsNullOrWhiteSpace(lastEventSequenceNumber) == false)
                {
                    this.StreamInfo?.UpdateLastEventSequenceNumber(lastEventSequenceNumber);
                }

                return commitSize;
            });

            return evtCommit;
        }

        public void CancelEvents()
        {
            // Queued events are dropped without being written or fed to subscribers.
            this.EventsStream.ClearChanges();
        }

        public int PendingEvents
        {
            get
            {
                return this.EventsStream.UncommittedEvents.Count;
            }
        }

        /// <summary>
        /// Checkpoint is a global commit number, and evtNumber is the index, inside that commit, of
        /// the last event already seen. When both are left at their defaults, everything in the
        /// current database is returned.
        /// </summary>
        public IEnumerable<Tuple<string/*stream id*/, IDomainEvent>> RetrievePersistedEvents(Int32 checkpoint = 0, Int32? evtNumber = null)
        {
            // Falls back to the stream id "Banking" when the stored info has none, as Load does.
            var streamId = string.IsNullOrWhiteSpace(this.StreamInfo?.StreamId) == false ? this.StreamInfo.StreamId : "Banking";

            // The current database alone is enough when no position is given, when the position
            // lies after the offset, or when it sits exactly at the offset with no event number.
            // Subtracting the offset makes the position local: with offset 40, checkpoint 45 reads
            // from local commit 5. This branch also keeps the checkpoint event.
            if ((evtNumber == null && checkpoint == 0) || (checkpoint > this.StreamInfo.CheckpointOffset) || (checkpoint == this.StreamInfo.CheckpointOffset && evtNumber == null))
            {
                return this.RetrievePersistedEvents(this.EventsStore, this.ValidPath(), streamId, this.StreamInfo.CheckpointOffset, checkpoint - this.StreamInfo.CheckpointOffset, evtNumber, false);
            }
            else
            {
                // Retrieving deleted events by performing restore on archived event stores

                // 1. get the list of available event stores by taking
                // 1.1. the current one
                // 1.2. the restored ones
                var fileManager = InterfaceProvider.Provide<IFileSystem>();
                // Backups are stored in the same folder as the live database.
                var evtStoreFolder = fileManager.GetDirectoryName(this.ValidPath());

                // Each file name matching the archived-backup pattern becomes a (first, last)
                // pair. The events of these backups come first, followed by the whole current
                // database with its checkpoint event dropped, and the result is fully
                // materialized.
                return fileManager.GetFiles(this.Config, evtStoreFolder, true)
                     .Select(fileName =>
                     {
                         var match = SQLiteBackupExtensions.ArchivedEventStorePattern.Match(fileName);
                         if (match.Success)
                         {
                             var maxCheckpoint = Int32.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                             var checkpointOffset = Int32.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);

                             return new Tuple<Int32, Int32>(maxCheckpoint, checkpointOffset);
                         }

                         return null;
                     }
                 )
                .Where(range => range != null)
                .Distinct()
                .ToList()
                .Where(range => range.Item2 >= checkpoint)
                .OrderBy(range => range.Item2)
                .SelectMany(range =>
                {
                    // Rebuilds the name TakeCheckpoint gives a backup.
                    // OpenAndRetrievePersistedEvents then opens the .db file, or its .zip if only
                    // that exists.
                    var evtStorePath = fileManager.CombinePath(evtStoreFolder, $"EventStore.backup.{range.Item1.ToString(CultureInfo.InvariantCulture)}-{range.Item2.ToString(CultureInfo.InvariantCulture)}.db");

                    // A backup's own offset is its first global commit minus one. For range 41-60
                    // the offset is 40, so local commit 1 is reported as 41.
                    var evtStoreCheckpoint = range.Item1 - 1;
                    // Only the backup containing the checkpoint is read from a local position. For
                    // example, checkpoint 45 with range 41-60 reads from local 5, and every later
                    // backup is read whole.
                    if (checkpoint >= range.Item1 && checkpoint <= range.Item2)
                    {
                        return this.OpenAndRetrievePersistedEvents(
                            evtStorePath,
                            streamId: streamId,
                            checkpointOffset: evtStoreCheckpoint,
                            checkpoint: checkpoint - evtStoreCheckpoint,
                            evtNumber: evtNumber
                            );
                    }
                    else
                    {
                        return this.OpenAndRetrievePersistedEvents(
                            evtStorePath,
                            streamId: streamId,
                            checkpointOffset: evtStoreCheckpoint
                            );
                    }
                }
                )
                .Concat(
                    this.RetrievePersistedEvents(this.EventsStore,
                        this.ValidPath(),
                        streamId: streamId,
                        checkpointOffset: this.StreamInfo.CheckpointOffset,
                        checkpoint: 0,
                        evtNumber: null,
                        ignoreCheckpointEvent: true
                    )
                )
                .ToList();
            }
        }

        /// <summary>
        /// Records the caller's endpoint and user data on the feeds before the event is queued. The
        /// returned id is the one the event will carry once CommitEvents runs, provided no other
        /// commit happens first.
        /// </summary>
        public string EmitEvent(IDomainEvent evt, String sourceEndpoint, Dictionary<String, String> userData)
        {
            this.EventFeeds?.SetForwarding(sourceEndpoint, userData);

            // The next commit is the current sequence plus one, and the index is the count already
            // queued. With offset 40, sequence 2 and 3 pending events, the id is ComputeEvtId(43,
            // 3).
            var newEvtId = EventStoreIdExtensions.ComputeEvtId(this.EventsStream.CommitSequence + this.StreamInfo.CheckpointOffset + 1/*next commit*/, this.EventsStream.UncommittedEvents.Count());

            this.EventsStream.Add(new EventMessage() { Body = evt });

            return newEvtId;
        }

        /// <summary>
        /// Builds a new database in a temporary file, holding a checkpoint event and the payload
        /// snapshot. It then renames the live database to a range-named backup, puts the temporary
        /// file in its place, zips the backup, and reloads.
        /// </summary>
        public void TakeCheckpoint(IUserConfig config, Stream payloadStream, ModelVersion payloadVersion)
        {
            var fileManager = InterfaceProvider.Provide<IFileSystem>();

            var evtFactory = InterfaceProvider.Provide<IDomainEventFactory>() as DomainEventFactory;

            var evtStorePath = this.ValidPath();
            
            // The temporary database sits beside the live one, so the move that follows stays
            // within one folder.
            var tmpEvtStorePath = evtStorePath + ".backup.tmp";
            var tmpEvtStoreConnectionString = string.Format(CultureInfo.InvariantCulture, "Data Source={0}", tmpEvtStorePath);
            
            var streamId = string.IsNullOrWhiteSpace(this.StreamInfo?.StreamId) == false ? this.StreamInfo.StreamId : "Banking";

            using (var tmpEvtStore = Wireup.Init()
                .UsingSqlPersistence(SqliteFactory.Instance, tmpEvtStoreConnectionString)
                    .WithDialect(new SqliteDialect())
                    .InitializeStorageEngine()
                .UsingCustomSerialization(new JsonSerializer())
                .Build())
            {
                // The new database's offset is the old offset plus every commit in the current
                // one. With offset 40 and sequence 20 the new offset is 60, so its first commit
                // carries id base 61.
                SQLiteBackupExtensions.SetCheckpointOffset(this.Config, tmpEvtStorePath, this.StreamInfo.CheckpointOffset + this.EventsStream.CommitSequence);
                using (var tmpEvtStream = tmpEvtStore.OpenStream("Banking", streamId, 0, Int32.MaxValue))
                {
                    // The checkpoint event is stored as JSON, like the bodies written by
                    // CommitEvents, and forms the new database's only commit.
                    tmpEvtStream.Add(new EventMessage() { Body = evtFactory.ExportToJson(evtFactory.CheckpointTaken(payloadVersion)) });
                    tmpEvtStream.CommitChanges(System.Guid.NewGuid());
                }
            }

            // The payload stream is stored as the snapshot of the new database.
            tmpEvtStorePath.StoreSnapshot(streamId, payloadStream);

            // The backup name records the global commit range it holds. With offset 40 and
            // sequence 20 it ends in ".backup.41-60.db", which RetrievePersistedEvents parses
            // back.
            var backupEvtStorePath = fileManager.ChangeExtension(evtStorePath, $".backup.{(this.StreamInfo.CheckpointOffset + 1).ToString(CultureInfo.InvariantCulture)}-{(this.StreamInfo.CheckpointOffset + this.EventsStream.CommitSequence).ToString(CultureInfo.InvariantCulture)}.db");
            var archivedBackupEvtStorePath = backupEvtStorePath + ".zip.tmp";
            var preparedBackupEvtStorePath = backupEvtStorePath + ".zip";
            
            // The live database has to be closed and its pooled connections released before its
            // file can be moved.
            this.DisposeEventStore();
            fileManager.MoveFile(this.Config, evtStorePath, backupEvtStorePath);
            // The snapshot is removed from the backup copy.
            backupEvtStorePath.DeleteSnapshot(streamId);

            fileManager.MoveFile(this.Config, tmpEvtStorePath, evtStorePath);
            // Zipping into a .zip.tmp file and renaming it afterwards means a .zip file appears
            // only once archiving has finished. The unzipped backup is deleted last.
            InterfaceProvider.Provide<IArchiverFactory>().Create(ArchiveFormats.Zip).ArchiveFile(backupEvtStorePath, archivedBackupEvtStorePath);
            fileManager.MoveFile(this.Config, archivedBackupEvtStorePath, preparedBackupEvtStorePath);
            fileManager.DeleteFile(config, backupEvtStorePath);
            
            // Reopens the new file and reads its new offset; the feeds manager is kept.
            this.Load(loadFeeder: false);
        }

        /// <summary>
        /// The work runs synchronously when the observable is subscribed. Only the Events content
        /// kind causes a copy.
        /// </summary>
        public IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent)
        {
            return Observable.Create<Double>(observer =>
            {
                try
                {
                    if (saveContent.Content.Contains(SaveContentKind.Events))
                    {
                        var fileManager = InterfaceProvider.Provide<IFileSystem>();
                        var destEvtStorePath = fileManager.CombinePath(folder, "Events_EventStore.db");
                        // The store is closed so that the copied file is complete. The finally
                        // block reopens it whether or not the copy succeeds.
                        this.DisposeEventStore();
                        try
                        {
                            fileManager.CopyFile(config, this.Path, destEvtStorePath);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        finally
                        {
                            this.Load(loadFeeder: false);
                        }
                    }
                    // Progress reaches 1 even when no events were requested.
                    observer.OnNext(1);

                    observer.OnCompleted();
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                }
                // All work is already done inside the subscribe call, so there is nothing for
                // disposal to cancel.
                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Returns false when the saved file is missing or when the check throws; only a successful
        /// check can return true.
        /// </summary>
        public bool IsSaveEventStoreEmpty(IUserConfig config, string folder)
        {
            var fileManager = InterfaceProvider.Provide<IFileSystem>();
            var destEvtStorePath = fileManager.CombinePath(folder, "Events_EventStore.db");

            try
            {
                if (fileManager.FileExists(config, destEvtStorePath))
                {
                    var logger = InterfaceProvider.Provide<ILogger>();
                    logger.WriteLine(config, "Storage::EventStore - Checking if save EventStore at path {0} is empty", destEvtStorePath);

                    return SQLiteRestoreExtensions.IsEventStoreEmpty(config, destEvtStorePath);
                }
            }
            catch (Exception) { }

            return false;
        }

        /// <summary>
        /// When the folder has no saved event store, this only reports completion and leaves the
        /// live database untouched.
        /// </summary>
        public IObservable<double> Restore(IUserConfig config, string folder, bool isForced)
        {
            return Observable.Create<Double>(observer =>
            {
                try
                {
                    var fileManager = InterfaceProvider.Provide<IFileSystem>();
                    string srcEvtStorePath = fileManager.CombinePath(folder, "Events_EventStore.db");
                    if (fileManager.FileExists(config, srcEvtStorePath))
                    {
                        DisposeEventStore();
                        // The live file is replaced while the store is closed. Progress 0.5 marks
                        // the replacement, and the reload that follows finishes any restore left
                        // incomplete.
                        SQLiteRestoreExtensions.RestoreDatabase(config, EventStoreFolder, this.Path, srcEvtStorePath);
                        observer.OnNext(0.5);
                        this.Load(loadFeeder: false);
                    }
                    observer.OnNext(1);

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
        /// Failures are logged as a crash and not thrown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.DisposeEventStore();
                this.EventFeeds?.Dispose();
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not dispose event store");
            }
        }

        /// <summary>
        /// Retrieval is deferred and repeats on each subscription. Every event is paired with a
        /// placeholder source endpoint and empty user data for the middleware to fill. The last
        /// tuple element is the store's last event id, read at the time of projection.
        /// </summary>
        public IObservable<Tuple<String, Dictionary<String, String>, String/*type*/, String/*seqnumber*/, Object/*payload*/, String/*lastEvtSeqNumber*/>> PersistedDiffs(String middleware, Int32 startCheckpoint, Int32 startEvtNumber)
        {
            return Observable.Create<Tuple<String, Dictionary<String, String>, String, String, Object, String>>(observer =>
            {
                return this.RetrievePersistedEvents(startCheckpoint, startEvtNumber)
                    .ToObservable()
                    .Select(tuple => new Tuple<String, Dictionary<String, String>, Tuple<String, IDomainEvent>>(
                        "/* SourceEndpoint set by middlewares */",
                        new Dictionary<String, String>(), // empty UserData
                        tuple))
                        // apply middleware (ex : user filter)
                    .ApplyMiddleware(middleware)
                    .Select(tuple => new Tuple<String, Dictionary<String, String>, String, String, Object, String>(tuple.Item1, tuple.Item2, tuple.Item3.Type, tuple.Item3.SequenceNumber, tuple.Item3.Payload, this.StreamInfo?.LastEventSequenceNumber))
                    .Subscribe(observer);
            });
        }

        /// <summary>
        /// Returns null when no feeds manager exists, that is when the public Load has not run. For
        /// live events, the last element is the event's own sequence number.
        /// </summary>
        public IObservable<Tuple<string/*sourceEndpoint*/, Dictionary<String, String> /*userData*/, String/*type*/, String/*seqnumber*/, Object/*payload*/, String/*lastEvtSeqNumber*/>> RunningDiffs(String middleware, CancellationToken token)
        {
            return this.EventFeeds?
                .SubscribeToDiffs(token)
                // apply middleware (ex : user filter)
                .ApplyMiddleware(middleware)
                .Select(tuple => new Tuple<String, Dictionary<String, String>, String, String, Object, String>(tuple.Item1, tuple.Item2, tuple.Item3.Type, tuple.Item3.SequenceNumber, tuple.Item3.Payload, tuple.Item3.SequenceNumber));
        }

        /// <summary>
        /// These four members delegate to the feeds manager and do nothing while it is absent.
        /// </summary>
        public void AvoidNotify() => this.EventFeeds?.AvoidNotify();
        public void EnsureNotify() => this.EventFeeds?.EnsureNotify();
        public void ReleaseChanges() => this.EventFeeds?.ReleaseCachedFeeds();
        public void AbortChanges() => this.EventFeeds?.ClearCachedFeeds();

        public String GetLastEventId()
        {
            return this.StreamInfo?.LastEventSequenceNumber;
        }

        /// <summary>
        /// The id of the first event in the live database's first commit. With offset 40 this is
        /// ComputeEvtId(41, 0).
        /// </summary>
        public String GetFirstNonBackupedEventId()
        {
            if (null != this.StreamInfo)
            {
                return EventStoreIdExtensions.ComputeEvtId(this.StreamInfo.CheckpointOffset + 1, 0);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns whether the database file existed before the store opened it. The backup,
        /// recovery and restore consistency steps run before StreamInfo is read, so the info
        /// describes the finished file.
        /// </summary>
        private bool Load(bool loadFeeder)
        {
            return SQLiteEventStoreExtensions.PerformActionWithRecover(this.Config, this.ValidPath(), () =>
            {
                var evtStoreFileExisted = InterfaceProvider.Provide<IFileSystem>().FileExists(this.Config, this.Path);

                if (loadFeeder)
                {
                    this.EventFeeds = new EventFeedsManager();
                }
                
                var evtStorePath = this.ValidPath();
                var evtStoreConnectionString = string.Format(CultureInfo.InvariantCulture, "Data Source={0}", evtStorePath);

                InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "Storage::EventStore - Creating NEventStore located at {0}", evtStorePath);

                // automatically backup previous checkpoints
                SQLiteBackupExtensions.EnsureConsistentBackup(this.Config, evtStorePath);

                // complete potential recovery in progress on corrupted database
                SQLiteRecoveryExtensions.EnsureConsistentRecoveredDatabase(this.Config, evtStorePath);

                // complete potential restore in progress of database
                SQLiteRestoreExtensions.EnsureConsistentRestoredDatabase(this.Config, evtStorePath);
                
                // Must follow the consistency steps above, since those can replace the database
                // file.
                this.StreamInfo = SQLiteEventStoreExtensions.GetBankingStreamInfo(this.Config, evtStorePath);

                InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "Storage::EventStore - EventStore has checkpoint offset at {0} and last event id at {1}", this.StreamInfo.CheckpointOffset, this.StreamInfo.LastEventSequenceNumber);

                // The archived backups are checked against the offset just read.
                SQLiteBackupExtensions.EnsureConsistentArchivedDatabases(this.Config, evtStorePath, this.StreamInfo.CheckpointOffset);

                this.EventsStore = Wireup.Init()
                    .UsingSqlPersistence(SqliteFactory.Instance, evtStoreConnectionString)
                        .WithDialect(new SqliteDialect())
                        .InitializeStorageEngine()
                    .UsingCustomSerialization(new JsonSerializer())
                    .Build();

                // The stream is opened from the stored last revision instead of revision 0, using
                // the stored stream id or "Banking".
                this.EventsStream = this.EventsStore.OpenStream("Banking", !string.IsNullOrWhiteSpace(this.StreamInfo?.StreamId) ? this.StreamInfo.StreamId : "Banking", this.StreamInfo?.LastRevision ?? 0, Int32.MaxValue);

                return evtStoreFileExisted;
            });
        }

        /// <summary>
        /// Opens a backup given as a plain file, or unpacks its .zip into a temporary folder and
        /// calls itself on the extracted copy. Ids are shifted by checkpointOffset. A path matching
        /// neither form throws.
        /// </summary>
        private IEnumerable<Tuple<string/*stream id*/, IDomainEvent>> OpenAndRetrievePersistedEvents(
            string evtStorePath,
            string streamId,
            Int32 checkpointOffset,
            Int32 checkpoint = 0,
            Int32? evtNumber = null
            )
        {
            var fileManager = InterfaceProvider.Provide<IFileSystem>();

            if (fileManager.FileExists(this.Config, evtStorePath))
            {
                var evtStoreConnectionString = string.Format(CultureInfo.InvariantCulture, "Data Source={0}", evtStorePath);

                return SQLiteEventStoreExtensions.PerformActionWithRecover<IEnumerable<Tuple<string/*stream id*/, IDomainEvent>>>(this.Config, evtStorePath, () =>
                {
                    // !! IMPORTANT :: before backupping and checking the last event sequence number
                    // !!              event store may be corrupted and a reconstruct operation may be mandatory
                    SQLiteRecoveryExtensions.EnsureConsistentRecoveredDatabase(this.Config, evtStorePath);

                    using var evtStore = Wireup.Init()
                        .UsingSqlPersistence(SqliteFactory.Instance, evtStoreConnectionString)
                            .WithDialect(new SqliteDialect())
                            .InitializeStorageEngine()
                        .UsingCustomSerialization(new JsonSerializer())
                        .Build();

                    // The callee materializes its list before the using block ends, so every event
                    // is read while evtStore is still open.
                    return this.RetrievePersistedEvents(evtStore, evtStorePath, streamId, checkpointOffset, checkpoint, evtNumber, true);
                });
            }
            else if (fileManager.FileExists(this.Config, evtStorePath + ".zip"))
            {
                var archiver = InterfaceProvider.Provide<IArchiverFactory>().Create(ArchiveFormats.Zip);

                var archiveTempFolder = fileManager.GetTemporaryFolder(null);
                var archiveFileName = fileManager.GetFileName(evtStorePath);
                var evtStorePathToOpen = fileManager.CombinePath(archiveTempFolder, archiveFileName);
                var evtStorePathToOpenTemp = fileManager.CombinePath(archiveTempFolder, archiveFileName + ".tmp");

                try
                {
                    archiver.UnarchiveFile(evtStorePath + ".zip", evtStorePathToOpenTemp);
                    //rename archived db to avoid Sqlite exception regarding filename
                    fileManager.MoveFile(this.Config, evtStorePathToOpenTemp, evtStorePathToOpen);
                    return OpenAndRetrievePersistedEvents(evtStorePathToOpen, streamId, checkpointOffset, checkpoint, evtNumber);
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // The temporary folder is removed whether extraction or reading succeeded or
                    // failed; the events are already in memory by then.
                    if (fileManager.FolderExists(this.Config, archiveTempFolder))
                    {
                        fileManager.DeleteFolder(this.Config, archiveTempFolder);
                    }
                }
            }

            // Reached only when neither the database file nor its zip exists.
            throw new ArgumentException($"Event store at path {evtStorePath} does not exist", nameof(evtStorePath));
        }

        private IEnumerable<Tuple<string/*stream id*/, IDomainEvent>> RetrievePersistedEvents(IStoreEvents evtStore, string evtStorePath, string streamId, Int32 checkpointOffset, Int32 checkpoint, Int32? evtNumber, bool ignoreCheckpointEvent)
        {
            Dictionary<string, object> migrationContext = new Dictionary<string, object>(); //give the same migration context to all commits
            // GetFrom returns the commits after the given token, so the checkpoint is treated as
            // fully consumed.
            if (!evtNumber.HasValue || checkpoint == 0)
            {
                return SQLiteEventStoreExtensions.PerformActionWithRecover<IEnumerable<Tuple<string/*stream id*/, IDomainEvent>>>(this.Config, evtStorePath, () =>
                {
                    return evtStore.Advanced.GetFrom(checkpoint).SelectMany((commit) => this.EventsFromCommit(this.Config, evtStorePath, streamId, commit, checkpointOffset, migrationContext, ignoreCheckpointEvent));
                }).ToList();
            }
            else
            {
                // checkpoint -1 : we must re-integrate all events of the checkpoint but n0 - m (m = evtNumber). (n0 = first event number of the checkpoint)
                return SQLiteEventStoreExtensions.PerformActionWithRecover<IEnumerable<Tuple<string/*stream id*/, IDomainEvent>>>(this.Config, evtStorePath, () =>
                {
                    // Continuing the example above: checkpoint 5 with evtNumber 2 reads from
                    // commit 5 and skips its first three events, then yields event 3 and
                    // everything after it.
                    return evtStore.Advanced.GetFrom(checkpoint - 1).SelectMany((commit) => this.EventsFromCommit(this.Config, evtStorePath, streamId, commit, checkpointOffset, migrationContext, ignoreCheckpointEvent)).Skip(evtNumber.Value + 1); // we skip already integrated events (0..evtNumber]
                }).ToList();
            }
        }


        /// <summary>
        /// Each stored JSON body goes through EventMigrator, which may yield any number of events.
        /// Indexes count the migrated output, so with offset 40 and checkpoint token 3 the events
        /// get ComputeEvtId(43, 0), ComputeEvtId(43, 1) and so on.
        /// </summary>
        private IEnumerable<Tuple<String, IDomainEvent>> EventsFromCommit(IUserConfig config, String evtStorePath, String streamId, ICommit commit, Int32 checkpointOffset, Dictionary<string, object> migrationContext, bool ignoreCheckpointEvent)
        {

            return commit.Events.SelectMany(evt => EventMigrator.Instance.Handle(config, evtStorePath, streamId, (string)evt.Body, migrationContext, ignoreCheckpointEvent)
                ).Select((evt, index) => new Tuple<String, IDomainEvent>(EventStoreIdExtensions.ComputeEvtId(commit.CheckpointToken + checkpointOffset, index), evt));
        }

        /// <summary>
        /// Every SQLite access uses this resolved path instead of the relative Path field.
        /// </summary>
        private string ValidPath()
        {
            var path = InterfaceProvider.Provide<IFileSystem>().GetRealPath(this.Config, this.Path);
            
            //Unc path must be preceded by \\?\UNC\ to avoid 260 characters limit
            if (path.StartsWith(@"\\"))
            {
                // For example, "\\srv\share\x.db" becomes "\\?\UNC\srv\share\x.db".
                path = @"\\?\UNC\" + path.TrimStart('\\');
            }

            return path;
        }

        private void DisposeEventStore()
        {
            // The stream is disposed before the store that created it.
            this.EventsStream?.Dispose();
            this.EventsStore?.Dispose();
            // The file is moved or replaced next; pooled connections would keep the old file open.
            SqliteConnection.ClearAllPools();
        }

        /// <summary>
        /// Rebuilds the database in a temporary folder by passing each commit through
        /// migrateCommitFunc and keeping the original commit ids. It then carries over the offset
        /// and snapshot, deploys the result over the live file and reloads. Commit progress fills
        /// the span from 0.05 to 0.95.
        /// </summary>
        public IObservable<double> Migrate(IUserConfig config, Func<ICommit, IEnumerable<EventMessage>> migrateCommitFunc)
        {
            return Observable.Create<Double>(observer =>
            {
                try
                {
                    var fileManager = InterfaceProvider.Provide<IFileSystem>();
                    var reconstructFolder = fileManager.GetTemporaryFolder(null);
                    var reconstructedEvtStorePath = fileManager.CombinePath(reconstructFolder, "reconstructed.db");
                    var reconstructedEvtStoreConnectionString = string.Format(CultureInfo.InvariantCulture, "Data Source={0}", reconstructedEvtStorePath);

                    var evtStore = Wireup.Init()
                        .UsingSqlPersistence(SqliteFactory.Instance, reconstructedEvtStoreConnectionString)
                        .WithDialect(new SqliteDialect())
                        .InitializeStorageEngine()
                        .UsingCustomSerialization(new JsonSerializer())
                        .Build();

                    var migratedEventsStream = evtStore.OpenStream("Banking", string.IsNullOrWhiteSpace(this.StreamInfo?.StreamId) == false ? this.StreamInfo.StreamId : "Banking", 0, Int32.MaxValue);

                    observer.OnNext(0.05);
                    this.EventsStore.Advanced.GetFrom(0).Progress(observer.ToProgress().PartialProgress(0.05, 0.95), commit =>
                    {
                        try
                        {
                            // A null result is treated as no events.
                            var events = migrateCommitFunc(commit)?.ToList();
                            if (events != null && events.Any())
                            {
                                foreach (var evt in events)
                                {
                                    migratedEventsStream.Add(evt);
                                }
                            }

                            migratedEventsStream.CommitChanges(commit.CommitId);
                        }
                        catch (Exception ex)
                        {
                            // Any failure is wrapped with the sequence of the commit that caused
                            // it, and stops the migration.
                            throw new EventStoreOperationException($"error migrating commit {commit.CommitSequence}", ex);
                        }
                    });

                    migratedEventsStream.Dispose();
                    evtStore.Dispose(); //close for file system operation and snapshot retrieval

                    this.DisposeEventStore();
                    // The reconstructed database takes the live offset, so global ids keep the
                    // same base.
                    SQLiteBackupExtensions.SetCheckpointOffset(config, reconstructedEvtStorePath, this.StreamInfo.CheckpointOffset);

                    observer.OnNext(0.96);

                    //migrate snapshots
                    var streamId = string.IsNullOrWhiteSpace(this.StreamInfo?.StreamId) == false ? this.StreamInfo.StreamId : "Banking";

                    try
                    {
                        using (var migratedSnapshot = this.ValidPath().RetrieveSnapshot(streamId))
                        {
                            reconstructedEvtStorePath.StoreSnapshot(streamId, migratedSnapshot);
                        }
                    }
                    catch (EventStoreOperationException ex)
                    {
                        // A missing snapshot is tolerated and detected by message text; every
                        // other snapshot error is rethrown.
                        if (!ex.Message.Contains("No snapshot found"))
                        {
                            throw ex;
                        }
                    }

                    observer.OnNext(0.98);

                    // Replaces the live database with the reconstructed one while the store is
                    // closed.
                    SQLiteRecoveryExtensions.DeployReconstructedDatabase(config, this.ValidPath(), reconstructedEvtStorePath);

                    observer.OnNext(0.99);
                    this.Load(loadFeeder: false);

                    observer.OnNext(1);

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
        /// Folder name relative to the user's configured storage; it holds the live database and
        /// its backups.
        /// </summary>
        private static readonly string EventStoreFolder = "Events";
        
    }
}
