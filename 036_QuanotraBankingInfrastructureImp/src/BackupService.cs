/*
 * Saves and restores zipped snapshots of the event store, engine, views and logs, each as an
 * observable of progress from 0 to 1. Save reuses the existing archive when its sidecar checksum
 * file matches the checksum the recovery service last recorded. Otherwise PerformSave copies the
 * version files into a temporary folder, has each component write into it, zips it, swaps the
 * archive in and records the new checksum. Restore unzips into a temporary folder, checks the
 * version files and refuses an empty save unless forced. It then runs the migrators, the component
 * restores and a replay of events. Both set the context status while working and set it back to
 * "Started" when they finish.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils.Archive;
using Quanotra.Banking.Infrastructure.Exceptions;
using Quanotra.Banking.Infrastructure.Implementation.Backup;
using Quanotra.Banking.Model.Save;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Model;

namespace Quanotra.Banking.Infrastructure.Implementation
{
    /// <summary>
    /// Shares its context and recovery service with the other services that Infrastructure builds,
    /// so checksums recorded here are the ones those services read.
    /// </summary>
    internal class BackupService : IBackupService
    {
        private readonly InfrastructureContext Context;
        private readonly RecoveryService       RecoveryService;
        /// <summary>
        /// MigrateSave picks one migrator per step with Single on FromVersion, so each version
        /// between an old save and the supported store version must match exactly one entry here.
        /// </summary>
        private readonly SaveMigrator[]        Migrators;

        public BackupService(InfrastructureContext context, RecoveryService recoveryService)
        {
            this.Context         = context;
            this.RecoveryService = recoveryService;
            this.Migrators       = new SaveMigrator[] { new V1SaveMigrator(), new V2SaveMigrator(), new V3SaveMigrator() };
        }

        /// <summary>
        /// Holds no resources of its own; Infrastructure.Dispose still calls it before disposing
        /// the context.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// The shortcut needs four things: the archive exists, the recovery service has a recorded
        /// checksum, the sidecar checksum file exists, and its bytes equal that record. Only then
        /// does it emit 1 and complete without writing anything. Any other case subscribes the
        /// caller to PerformSave, and that subscription is returned so disposing it reaches the
        /// real save. A failure during the check is wrapped as "Could not create save".
        /// </summary>
        public IObservable<double> Save(IUserConfig config, string archivePath, ISaveContent saveContent)
        {
            return Observable.Create<double>
            (
                observer =>
                {
                    try
                    {
                        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                        var fileReader = InterfaceProvider.Provide<IFileReader>();

                        if (fileSystem.FileExists(config, archivePath))
                        {
                            // The sidecar sits beside the archive with a ".checksum" suffix, for
                            // example "data.zip" gives "data.zip.checksum". PerformSave writes to
                            // this same path.
                            string checksumFilePath = archivePath + ".checksum";
                            byte[] lastSaveChecksum = this.RecoveryService.GetLastSaveChecksum(config);

                            if ((lastSaveChecksum != null) && fileSystem.FileExists(config, checksumFilePath))
                            {
                                byte[] currentChecksum = fileReader.ReadBytes(config, checksumFilePath);

                                // SequenceEqual compares the bytes one by one, so arrays that
                                // differ in length or in any single byte count as a mismatch and a
                                // new save is made.
                                if (lastSaveChecksum.SequenceEqual(currentChecksum))
                                {
                                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::BackupService - Providing existing save from {0}", archivePath);
                                    observer.OnNext(1);
                                    observer.OnCompleted();

                                    // The observer has already completed synchronously, so there
                                    // is nothing to cancel.
                                    return Disposable.Empty;
                                }
                            }
                        }

                        return PerformSave(config, archivePath, saveContent)
                            .Subscribe(observer);
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(new Exception("Could not create save", ex));
                    }

                    return Disposable.Empty;
                }
            );
        }

        /// <summary>
        /// Reports 0.05 once the version files are copied and then the combined progress of the
        /// four component saves. It reports 0.9 after zipping, 0.95 after the files are swapped,
        /// and 1 after cleanup. The zip work runs only when every component save has completed; an
        /// error from any of them is passed on unwrapped.
        /// </summary>
        private IObservable<double> PerformSave(IUserConfig config, string archivePath, ISaveContent saveContent)
        {
            return Observable.Create<double>(
                observer =>
                {
                    try
                    {
                        InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::BackupService - Creating save at {0}", archivePath);

                        this.Context.SetStatus("Saving");

                        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                        var fileReader = InterfaceProvider.Provide<IFileReader>();
                        var fileWriter = InterfaceProvider.Provide<IFileWriter>();
                        var archiver = InterfaceProvider.Provide<IArchiverFactory>().Create(ArchiveFormats.Zip);

                        // GetTemporaryFolder is called with null rather than config, and the
                        // resulting folder is passed to the components and the archiver as
                        // returned.
                        string tempFolder = fileSystem.GetTemporaryFolder(null);

                        // The store "version" file is copied unconditionally, so a save fails if
                        // it is missing, while "model-version" is optional. This matches
                        // EnsureSupportedVersions, which requires "version" and treats a missing
                        // model version as 1.0.
                        fileSystem.CopyFile(config, "version", fileSystem.CombinePath(tempFolder, "version"));

                        if (fileSystem.FileExists(config, "model-version"))
                        {
                            fileSystem.CopyFile(config, "model-version", fileSystem.CombinePath(tempFolder, "model-version"));
                        }

                        observer.OnNext(0.05);

                        // Each component gets the same temporary folder and saveContent and writes
                        // its own files into it; SaveLogs writes its files with a "Log_" prefix so
                        // they can be told apart after unzipping.
                        return new List<IObservable<double>>
                            {
                                this.Context.EventStore.Save(config, tempFolder, saveContent),
                                this.Context.EngineProvider.Save(config, tempFolder, saveContent),
                                this.Context.ViewsManager.Save(config, tempFolder, saveContent),
                                this.SaveLogs(config, tempFolder, saveContent)
                            }
                            .AggregateProgressions(0.05, 0.8)
                            .Subscribe(
                                value => observer.OnNext(value),
                                ex => observer.OnError(ex),
                                () =>
                                {
                                    try
                                    {
                                        // The zip is first written to a ".tmp" sibling, so the
                                        // real archive path is touched only after zipping
                                        // succeeds.
                                        string tempArchivePath  = archivePath     + ".tmp";
                                        string checksumFilePath = archivePath + ".checksum";

                                        // The archiver gets the destination through GetRealPath,
                                        // but tempFolder is passed exactly as GetTemporaryFolder
                                        // returned it.
                                        archiver.Archive(tempFolder, fileSystem.GetRealPath(config, tempArchivePath));

                                        observer.OnNext(0.9);

                                        // The old archive is deleted only once the new one is
                                        // zipped, so a failed store save or zip keeps it. It goes
                                        // before the checksum is recorded, so a failed move never
                                        // leaves it beside the new checksum.
                                        if (fileSystem.FileExists(config, archivePath))
                                        {
                                            fileSystem.DeleteFile(config, archivePath);
                                        }

                                        // The checksum is taken from the .tmp file before the
                                        // move, then stored both in the recovery service and in
                                        // the sidecar file. This is the pair that Save compares
                                        // next time. If MoveFile then fails, the archive path no
                                        // longer exists, so the next Save does not take the
                                        // shortcut.
                                        byte[] checksum = fileReader.GetFileChecksum(config, tempArchivePath);
                                        RecoveryService.SetLastSaveChecksum(config, checksum);
                                        fileWriter.Write(config, checksumFilePath, checksum);
                                        fileSystem.MoveFile(config, tempArchivePath, archivePath);

                                        observer.OnNext(0.95);

                                        // Failing to delete the temporary folder is only logged;
                                        // the save still reports 1 and completes.
                                        try
                                        {
                                            if (fileSystem.FolderExists(config, tempFolder))
                                            {
                                                fileSystem.DeleteFolder(config, tempFolder);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::BackupService - Error deleting temporary folder during save");
                                            InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                                        }

                                        observer.OnNext(1);

                                        this.Context.SetStatus("Started");

                                        observer.OnCompleted();
                                    }
                                    catch (Exception ex)
                                    {
                                        observer.OnError(new Exception("Could not create save", ex));
                                    }
                                }
                            );
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(new Exception("Could not create save", ex));
                    }

                    return Disposable.Empty;
                }
            )
            .ThrottleEx(new TimeSpan(0, 0, 0, 0, 200));
        }

        /// <summary>
        /// Restores a zipped save over the current data. Without force, a save whose event store is
        /// empty is refused while the current store holds events, so real data is not replaced by
        /// nothing. RestoreException is passed through as is; any other failure is wrapped as
        /// Errors.UnknownError.
        /// </summary>
        public IObservable<double> Restore(IUserConfig config, string archivePath, bool force)
        {
            return Observable.Create<double>(
                    observer =>
                    {
                        try
                        {
                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::BackupService - Restoring");

                            this.Context.SetStatus("Restoring");

                            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                            var archiver   = InterfaceProvider.Provide<IArchiverFactory>().Create(ArchiveFormats.Zip);
                            // The temporary folder is requested with null config, as in
                            // PerformSave, and DeleteFolder below is also called with null.
                            string tempFolder = fileSystem.GetTemporaryFolder(null);

                            try
                            {
                                // Any unzip failure is reported as CorruptedArchive. The partly
                                // extracted folder is removed first, and a failure to remove it is
                                // ignored so the archive error is the one raised.
                                archiver.Unarchive(fileSystem.GetRealPath(config, archivePath), tempFolder, Array.Empty<string>());
                            }
                            catch (Exception ex)
                            {
                                try
                                {
                                    fileSystem.DeleteFolder(null, tempFolder);
                                }
                                catch (Exception)
                                {
                                }

                                throw new RestoreException("Save archive is corrupted", RestoreException.Errors.CorruptedArchive, ex);
                            }

                            observer.OnNext(0.08);

                            string storeVersionFilePath = fileSystem.CombinePath(tempFolder, "version");
                            string modelVersionFilePath = fileSystem.CombinePath(tempFolder, "model-version");
                            // A store or model version newer than the supported one is refused
                            // here. An older store version is allowed, and the returned value then
                            // drives the migrators, the component restores and whether events are
                            // replayed.
                            int saveStoreVersion = this.EnsureSupportedVersions(config, storeVersionFilePath, modelVersionFilePath);

                            // IsSaveEmpty is true only when the current store has a non-blank last
                            // event id and the save's event store is empty. So an empty save
                            // restored over an empty store goes ahead even without force.
                            if (!force && this.IsSaveEmpty(config, saveStoreVersion, tempFolder))
                            {
                                throw new RestoreException("The save is empty. Do you really want to restore it ?", RestoreException.Errors.EmptySave);
                            }

                            observer.OnNext(0.1);

                            // The eight steps are created here, so a synchronous throw while
                            // building them reaches the catch blocks below. EventStore.Restore
                            // also receives force. Events are replayed for every store version
                            // except 2; for version 2 that step is a single 1.
                            var list = new List<IObservable<double>>
                            {
                                this.MigrateSave(config, saveStoreVersion, tempFolder),
                                this.RestoreLogs(config, tempFolder),
                                this.Context.ViewsManager.Restore(config, tempFolder, saveStoreVersion),
                                this.Context.EngineProvider.Restore(config, tempFolder, saveStoreVersion),
                                this.RecoveryService.Restore(config, tempFolder, saveStoreVersion),
                                this.Context.EventStore.Restore(config, tempFolder, force),
                                this.RestoreVersions(config, tempFolder),
                                saveStoreVersion != 2 ? this.RecoveryService.ReplayEvents(config, null) : Observable.Return(1d)
                            };

                            // The eight weights line up with the eight entries of the list in
                            // order, so adding or removing a step means editing both.
                            var weights = new double[] { 0.15, 0.17, 0.2, 0.3, 0.35, 0.4, 0.42, 0.95 };

                            // Errors raised by any step observable arrive in the error callback
                            // and are wrapped as UnknownError, even when the step itself raised a
                            // RestoreException. Only exceptions thrown before subscription reach
                            // the pass-through catch below.
                            return list.AggregateProgressions(0.1, weights).Subscribe(
                                value => observer.OnNext(value),

                                ex => observer.OnError(new RestoreException("Could not restore", RestoreException.Errors.UnknownError, ex)),

                                () =>
                                {
                                    try
                                    {
                                        // A leftover temporary folder is only logged, so the
                                        // restore still completes.
                                        try
                                        {
                                            if (fileSystem.FolderExists(config, tempFolder))
                                            {
                                                fileSystem.DeleteFolder(config, tempFolder);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::BackupService - Error deleting temporary folder during restore");
                                            InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                                        }

                                        // release restore memory in 10s
                                        observer.OnNext(1);
                                        // This memory release is scheduled separately from the
                                        // CombineWithMemoryRelease call on the returned
                                        // observable, which uses 5000 ms.
                                        Quanotra.Banking.Base.Extensions.MemoryExtensions.ForceMemoryReleaseAsync(ex =>
                                        {
                                            InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not force async memory release");
                                        }, 10000);

                                        this.Context.SetStatus("Started");
                                        observer.OnCompleted();
                                    }
                                    catch (Exception ex)
                                    {
                                        observer.OnError(new RestoreException("Could not restore", RestoreException.Errors.UnknownError, ex));
                                    }
                                }
                            );
                        }
                        catch (RestoreException ex)
                        {
                            observer.OnError(ex);
                        }

                        catch (Exception ex)
                        {
                            observer.OnError(new RestoreException("Could not restore", RestoreException.Errors.UnknownError, ex));
                        }

                        return Disposable.Empty;
                    })
                .ThrottleEx(new TimeSpan(0, 0, 0, 0, 200))
                .CombineWithMemoryRelease(ex => InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not force async memory release"), 5000);
        }

        /// <summary>
        /// When saveContent includes Logs, every file that GetFiles lists under "Log" is copied
        /// into the save folder with a "Log_" prefix, for example "app.txt" becomes "Log_app.txt".
        /// Progress receives the OnNext callback and the per-file copy. Without Logs the step
        /// reports 1 at once. Either way it completes synchronously.
        /// </summary>
        private IObservable<double> SaveLogs(IUserConfig config, string folder, ISaveContent saveContent)
        {
            return Observable.Create<double>(
                observer =>
                {
                    try
                    {
                        if (saveContent.Content.Contains(SaveContentKind.Logs))
                        {
                            var fileSystem = InterfaceProvider.Provide<IFileSystem>();

                            fileSystem.GetFiles(config, "Log", true)
                                .Progress(
                                    value => observer.OnNext(value),
                                    fileName =>
                                    {
                                        string srcPath  = fileSystem.CombinePath("Log", fileName);
                                        string destPath = fileSystem.CombinePath(folder, "Log_" + fileName);

                                        fileSystem.CopyFile(config, srcPath, destPath);
                                    }
                                );
                        }
                        else
                        {
                            observer.OnNext(1);
                        }

                        observer.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }

                    return Disposable.Empty;
                }
            );
        }

        /// <summary>
        /// Reverses SaveLogs. Only names that start with "Log_" are taken; the "Log_" text is
        /// removed and each file is copied back into "Log". Other files in the folder, such as
        /// "version", are ignored.
        /// </summary>
        private IObservable<double> RestoreLogs(IUserConfig config, string folder)
        {
            return Observable.Create<double>(
                observer =>
                {
                    try
                    {
                        var fileSystem = InterfaceProvider.Provide<IFileSystem>();

                        fileSystem.GetFiles(config, folder, true)
                            .Where(fileName => fileName.StartsWith("Log_"))
                            .Progress(
                                value => observer.OnNext(value),
                                fileName =>
                                {
                                    string destPath = fileSystem.CombinePath("Log", fileName.Replace("Log_", ""));
                                    string srcPath  = fileSystem.CombinePath(folder, fileName);

                                    fileSystem.CopyFile(config, srcPath, destPath);
                                }
                            );

                        observer.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }

                    return Disposable.Empty;
                }
            );
        }

        /// <summary>
        /// Returns the save's store version. A missing "version" file, or one that will not parse,
        /// is a plain Exception; that differs from RestoreException, so Restore reports it as
        /// Errors.UnknownError.
        /// </summary>
        private int EnsureSupportedVersions(IUserConfig config, string storeVersionFilePath, string modelVersionFilePath)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var fileReader = InterfaceProvider.Provide<IFileReader>();

            if (!fileSystem.FileExists(config, storeVersionFilePath))
            {
                throw new Exception("Store version file does not exist in save");
            }

            // These defaults are overwritten by the parse below; if that parse fails, an Exception
            // is thrown and they are never used.
            int saveStoreVersion = 1;
            var saveModelVersion = new ModelVersion(1, 0);

            try
            {
                saveStoreVersion = int.Parse(fileReader.Read(config, storeVersionFilePath));
                // A save without a "model-version" file, as PerformSave allows, is treated as
                // model version 1.0.
                saveModelVersion = fileSystem.FileExists(config, modelVersionFilePath) ? ModelVersion.Parse(fileReader.Read(config, modelVersionFilePath)) : new ModelVersion(1, 0);
            }
            catch (Exception)
            {
                throw new Exception("Version file in save is corrupted");
            }

            // Only a newer version is refused with UnsupportedArchiveVersion; equal or older store
            // versions pass and are brought forward by MigrateSave.
            if (saveStoreVersion > Migration.Versioning.Instance.SupportedStoreVersion)
            {
                throw new RestoreException(string.Format(CultureInfo.InvariantCulture, "Save store version ({0}) is not compatible with the supported version ({1})", saveStoreVersion, Migration.Versioning.Instance.SupportedStoreVersion), RestoreException.Errors.UnsupportedArchiveVersion);
            }

            if (saveModelVersion > Migration.Versioning.Instance.SupportedModelVersion)
            {
                throw new RestoreException(string.Format(CultureInfo.InvariantCulture, "Save model version ({0}) is not compatible with the supported version ({1})", saveModelVersion, Migration.Versioning.Instance.SupportedModelVersion), RestoreException.Errors.UnsupportedArchiveVersion);
            }

            return saveStoreVersion;
        }

        /// <summary>
        /// Copies the save's version files into the data root so the restored data carries the
        /// save's versions. Either file may be absent and is then skipped, with progress at 0.5
        /// between the two.
        /// </summary>
        private IObservable<double> RestoreVersions(IUserConfig config, string tempFolder)
        {
            return Observable.Create<double>(
                observer =>
                {
                    try
                    {
                        var fileSystem = InterfaceProvider.Provide<IFileSystem>();

                        string storeVersionFilePath = fileSystem.CombinePath(tempFolder, "version");
                        string modelVersionFilePath = fileSystem.CombinePath(tempFolder, "model-version");

                        if (fileSystem.FileExists(config, storeVersionFilePath))
                        {
                            fileSystem.CopyFile(config, storeVersionFilePath, "version");
                        }

                        observer.OnNext(0.5);

                        if (fileSystem.FileExists(config, modelVersionFilePath))
                        {
                            fileSystem.CopyFile(config, modelVersionFilePath, "model-version");
                        }

                        observer.OnNext(1);

                        observer.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }

                    return Disposable.Empty;
                }
            );
        }

        /// <summary>
        /// For a store version older than the supported one, yields one migrator per version in
        /// order. For example, a save at 1 with a supported version of 4 would run the migrators
        /// with FromVersion 1, 2 and 3. A save already at the supported version yields nothing. The
        /// iterator is lazy, so a missing or duplicate migrator makes Single throw only while the
        /// sequence is being enumerated.
        /// </summary>
        private IObservable<double> MigrateSave(IUserConfig config, int saveStoreVersion, string tempFolder)
        {
            IEnumerable<IObservable<double>> GetSaveMigratorsToApply(IUserConfig config, int saveStoreVersion, string tempFolder)
            {
                int supportedSaveStoreVersion = Migration.Versioning.Instance.SupportedStoreVersion;

                for (int currVersion = saveStoreVersion; currVersion < supportedSaveStoreVersion; ++currVersion)
                {
                    yield return this.Migrators.Single(migrator => migrator.FromVersion == currVersion).Migrate(config, tempFolder);
                }
            }

            return Observable.Create<double>(
                observer =>
                {
                    try
                    {
                        return GetSaveMigratorsToApply(config, saveStoreVersion, tempFolder)
                            .AggregateProgressions(0, 1)
                            .Subscribe(observer);
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }

                    return Disposable.Empty;
                }
            );
        }

        private bool IsSaveEmpty(IUserConfig config, int saveStoreVersion, string tempFolder)
        {
            // The current store is checked first, so the save's store is inspected only when the
            // current store has a last event id.
            return !string.IsNullOrWhiteSpace(this.Context.EventStore.GetLastEventId()) && this.Context.EventStore.IsSaveEventStoreEmpty(config, tempFolder);
        }
    }
}
