/*
 * Upgrades the store from version 3 to 4. Normally it moves loose files into the engine database;
 * when the existing files look inconsistent, it rebuilds everything instead. IsErrorState picks
 * the path. The normal path stores System/Settings.json and the .crbdata and .crbinfo files from
 * Model/Reconciliation in the database and deletes their folders. The error path deletes those
 * folders, clears settings, engine and views data, and replays every event. Both paths end with a
 * backup, after which settings are reloaded and the status is set to Started.
 */
using Quanotra.Bacchus;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Statement;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Quanotra.Banking.Infrastructure.Implementation.Migration
{
    internal class V3Migrator :
        Migrator
    {
        public V3Migrator(InfrastructureContext context, RecoveryService recoveryService) : base(context, recoveryService, 3)
        {
        }

        public override IObservable<double> Migrate(IUserConfig config)
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::MigrationService - Migrating from version 3 to version 4");
                    this.Context.SetStatus("Migrating");

                    // IsErrorState is evaluated once, at subscription, and fixes the path for this
                    // run.
                    return (this.IsErrorState(config) ? MigrateOnError(config) : MigrateNormal(config))
                        .Subscribe(
                            value => observer.OnNext(value),
                            ex =>
                            {
                                observer.OnError(ex);
                            },
                            () =>
                            {
                                try
                                {
                                    // The reload runs only after either path has finished moving
                                    // or removing Settings.json. A failure here still fails the
                                    // step with the wrapped exception.
                                    this.Context.Settings.Load(true);
                                    this.Context.SetStatus("Started");
                                    observer.OnCompleted();
                                }
                                catch (Exception ex1)
                                {
                                    observer.OnError(new Exception("Could not migrate from version 3 to version 4", ex1));
                                }
                            });
                }
                catch (Exception ex)
                {
                    observer.OnError(new Exception("Could not migrate from version 3 to version 4", ex));
                }
                return Disposable.Empty;
            });
        }

        /// <summary>
        /// The settings file is integrated before any progress is reported, so a read or upsert
        /// failure goes straight to OnError. Only after that is 0.1 emitted and reconciliation
        /// integration and backup combined.
        /// </summary>
        private IObservable<double> MigrateNormal(IUserConfig config)
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    IntegrateSettingsFile(config);

                    observer.OnNext(0.1);

                    return new List<IObservable<double>>()
                    {
                        IntegrateReconciliationFiles(config),
                        this.RecoveryService.Backup(config, true)
                    }
                    .AggregateProgressions(0.1, new List<double>() { 0.1, 1 })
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
        /// Used when files are missing or inconsistent. It discards the System and
        /// Model/Reconciliation folders instead of importing them, rebuilds all derived data by
        /// clearing and replaying events, and finishes with a backup.
        /// </summary>
        private IObservable<double> MigrateOnError(IUserConfig config)
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::MigrationService - Store is in error state, replaying all events");

                    //CURRENT : The folders where the legacy files were created
                    try
                    {
                        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                        var reconciliationFolder = fileSystem.CombinePath("Model", "Reconciliation");

                        // Both deletions share one try, so if System cannot be deleted the
                        // Reconciliation folder stays and only a crash is logged.
                        fileSystem.DeleteFolder(config, "System");
                        fileSystem.DeleteFolder(config, reconciliationFolder);
                    }
                    catch (Exception ex)
                    {
                        InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not delete legacy folders");
                    }

                    observer.OnNext(0.1);

                    return new List<IObservable<double>>()
                    {
                        this.Context.Settings.Clear(config),                        //0.1 to 0.12
                        this.Context.EngineProvider.Clear(config),                  //0.12 to 0.16
                        this.Context.ViewsManager.Clear(config),                    //0.16 to 0.20
                        this.RecoveryService.ReplayEvents(config, null),            //0.20 to 0.90
                        this.RecoveryService.Backup(config, true)                   //0.90 to 1.00
                    }
                    .AggregateProgressions(0.1, new double[] { 0.12, 0.16, 0.2, 0.9, 1 })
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
        /// Returns true, which selects the replay path, in any of these cases: the Recovery working
        /// flag exists; Settings.json, Model/Database.db or Views/Database.db is missing; .crbdata
        /// files exist without the .crbinfo file; or an entry listed in the .crbinfo file has no
        /// matching file. Checking stops at the first hit. Any exception during the checks,
        /// including reading or parsing the info file, also gives true.
        /// </summary>
        private bool IsErrorState(IUserConfig config)
        {
            try
            {
                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                //CURRENT : The folders and files that should exist (if all operations completed successfully)
                var settingsFile = fileSystem.CombinePath("System", "Settings.json");
                var reconciliationFolder = fileSystem.CombinePath("Model", "Reconciliation");
                var modelDbFile = fileSystem.CombinePath("Model", "Database.db");
                var viewsDbFile = fileSystem.CombinePath("Views", "Database.db");
                var infoFile = fileSystem.CombinePath(reconciliationFolder, "reconciliation.crbinfo");

                // This is the flag MigrationService.MigrateModel deletes after its recovery and
                // backup complete. Finding it here sends this migration down the replay path.
                if (ServiceUtils.Instance.FlagExists(config, "Recovery", ServiceUtils.WorkingFlag))
                {
                    return true;
                }
                if (fileSystem.FileExists(config, settingsFile) == false)
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::MigrationService - Settings.json file should exist but does not");
                    return true;
                }
                if (fileSystem.FileExists(config, modelDbFile) == false)
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::MigrationService - Model database file should exist but does not");
                    return true;
                }
                if (fileSystem.FileExists(config, viewsDbFile) == false)
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::MigrationService - Views database file should exist but does not");
                    return true;
                }
                if (fileSystem.FileExists(config, infoFile) == false)
                {
                    if (fileSystem.GetFiles(config, reconciliationFolder, true).Any(fileName => fileName.EndsWith(".crbdata")))
                    {
                        InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::MigrationService - Crbinfo file exists but no crbdata");
                        return true;
                    }
                }

                // Each EntryInfos path is resolved relative to Model/Reconciliation. For example,
                // an entry path "a.crbdata" must exist as Model/Reconciliation/a.crbdata.
                var crbInfoFile = GetInfoFile(config, infoFile);
                foreach (var entryInfo in crbInfoFile.EntryInfos)
                {
                    var entryFile = fileSystem.CombinePath(reconciliationFolder, entryInfo.Path);
                    if (fileSystem.FileExists(Context.Config, entryFile) == false)
                    {
                        InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::MigrationService - Crbdata located at {0} should exist but does not", entryFile);
                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::MigrationService - Could not check if store is in error state", ex);
                return true;
            }
        }

        /// <summary>
        /// Imports each .crbdata and .crbinfo file under Model/Reconciliation into the engine
        /// database, keyed by file name under the category "Reconciliation", then deletes the
        /// folder. A failed delete is only logged, since the data is already stored. Without the
        /// folder it reports 1 and completes.
        /// </summary>
        private IObservable<double> IntegrateReconciliationFiles(IUserConfig config)
        {
            // The file system, reader and folder path are resolved when this method is called, not
            // at subscription.
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var fileReader = InterfaceProvider.Provide<IFileReader>();
            var reconciliationFolder = fileSystem.CombinePath("Model", "Reconciliation");
            return Observable.Create<double>(observer =>
            {
                try
                {
                    if (fileSystem.FolderExists(config, reconciliationFolder))
                    {
                        fileSystem
                            .GetFiles(config, reconciliationFolder, true)
                            .Where(fileName => fileName.EndsWith(".crbdata") || fileName.EndsWith(".crbinfo"))
                            .Progress(
                            value => observer.OnNext(value),
                            fileName =>
                            {
                                var path = fileSystem.CombinePath(reconciliationFolder, fileName);
                                var content = fileReader.ReadBytes(config, path);
                                this.Context.EngineProvider.GetDb().UpsertFile(fileName, content, "Reconciliation");
                            });

                        try
                        {
                            fileSystem.DeleteFolder(config, reconciliationFolder);
                        }
                        catch (Exception ex)
                        {
                            InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not delete Reconciliation folder");
                        }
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
            });
        }

        /// <summary>
        /// Copies System/Settings.json into the engine database as "Settings.json" under "System",
        /// then deletes the whole System folder. When the file is absent nothing happens. Read and
        /// upsert failures propagate to the caller, while a failed folder deletion is only logged.
        /// </summary>
        private void IntegrateSettingsFile(IUserConfig config)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var fileReader = InterfaceProvider.Provide<IFileReader>();
            var settingsFile = fileSystem.CombinePath("System", "Settings.json");
            if (fileSystem.FileExists(config, settingsFile))
            {
                var content = fileReader.ReadBytes(config, settingsFile);
                this.Context.EngineProvider.GetDb().UpsertFile("Settings.json", content, "System");
                try
                {
                    fileSystem.DeleteFolder(config, "System");
                }
                catch (Exception ex)
                {
                    InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not delete System folder");
                }
            }
        }

        /// <summary>
        /// Reads the .crbinfo file as text and deserializes its UTF-8 bytes into a CrbInfoFile.
        /// Empty or whitespace-only content, or a null result, throws, and IsErrorState turns that
        /// into true.
        /// </summary>
        private CrbInfoFile GetInfoFile(IUserConfig config, string infoFilePath)
        {
            var fileReader = InterfaceProvider.Provide<IFileReader>();

            //CURRENT : This is a file used in integration. We are reading this file instead (direct path ensures exception if not exist).
            var infoFileContent = fileReader.Read(config, infoFilePath);
            if (string.IsNullOrWhiteSpace(infoFileContent))
            {
                throw new Exception("Crbinfo file is empty");
            }
            var deserialized = BacchusSerializer.DeserializeFromUtf8<CrbInfoFile>(infoFileContent.ToUTF8Bytes());
            if (deserialized == null)
            {
                throw new Exception("Crbinfo is null");
            }
            return deserialized;
        }
    }
}
