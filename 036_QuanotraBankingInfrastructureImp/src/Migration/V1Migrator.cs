/*
 * Upgrades the store from version 1 to 2 by discarding derived data and rebuilding it from the
 * event log. First it removes old snapshot and temp data, logging any error instead of throwing,
 * and reports 0.2. Then it deletes files under Views, clears settings, engine and views data, and
 * replays all events through RecoveryService, with progress continuing from 0.2 up to 1. On
 * success it requests a memory release and sets the context status back to Started.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Quanotra.Banking.Infrastructure.Implementation.Migration
{
    internal class V1Migrator :
        Migrator
    {
        /// <summary>
        /// Passes 1 as FromVersion, so MigrationService uses this step when the stored version is
        /// 1.
        /// </summary>
        public V1Migrator(InfrastructureContext context, RecoveryService recoveryService) : base(context, recoveryService, 1)
        {
        }

        public override IObservable<double> Migrate(IUserConfig config)
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::MigrationService - Migrating from version 1 to version 2");
                    // The status goes back to Started only in the completion handler below.
                    this.Context.SetStatus("Migrating");

                    //CURRENT : Because in the oldest version, the snapshot was created without the config and without the timeout management
                    //          We want to get rid of this old snapshot in a safe manner
                    this.RemoveSnapshotFolder(config);
                    this.RemoveRethinkDbTempDir(config);

                    // This value is emitted before the combined observable is subscribed.
                    // AggregateProgressions starts at the same 0.2, so progress continues from
                    // here.
                    observer.OnNext(0.2);

                    return new List<IObservable<double>>()
                    {
                        this.RemoveRethinkDbFiles(config),                          //0.2 to 0.3
                        this.Context.Settings.Clear(config),                        //0.3 to 0.32
                        this.Context.EngineProvider.Clear(config),                  //0.32 to 0.35
                        this.Context.ViewsManager.Clear(config),                    //0.35 to 0.4
                        this.RecoveryService.ReplayEvents(config, null)             //0.4 to 1
                    }
                    .AggregateProgressions(0.2, new double[] { 0.3, 0.32, 0.35, 0.4, 1 })
                    .Subscribe(value => observer.OnNext(value),
                        ex =>
                        {
                            observer.OnError(ex);
                        },
                        () =>
                        {
                            try
                            {
                                // The release gets a crash-logging callback and the argument
                                // 10000. Errors passed to that callback are logged rather than
                                // failing the migration.
                                Quanotra.Banking.Base.Extensions.MemoryExtensions.ForceMemoryReleaseAsync(ex =>
                               {
                                   InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not force async memory release");
                               }, 10000);

                                this.Context.SetStatus("Started");
                                observer.OnCompleted();
                            }
                            catch (Exception ex)
                            {
                                observer.OnError(new Exception("Could not migrate from version 1 to version 2", ex));
                            }
                        });
                }
                catch (Exception ex)
                {
                    observer.OnError(new Exception("Could not migrate from version 1 to version 2", ex));
                }
                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Deletes every file under Views whose name does not start with "Database". For example,
        /// "Database.db" stays, which V3Migrator later expects as Views/Database.db, while any
        /// other file is removed. A failed delete is logged and the loop continues, and progress
        /// values from Progress are forwarded to the observer.
        /// </summary>
        private IObservable<double> RemoveRethinkDbFiles(IUserConfig config)
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                    
                    // With no Views folder nothing is deleted, and the observable completes
                    // without emitting any value.
                    if (fileSystem.FolderExists(config, "Views"))
                    {
                        fileSystem.GetFiles(config, "Views", true).Progress(value => observer.OnNext(value), file =>
                        {
                            if (file.StartsWith("Database") == false)
                            {
                                var filePath = fileSystem.CombinePath("Views", file);
                                try
                                {
                                    fileSystem.DeleteFile(config, filePath);
                                }
                                catch (Exception ex)
                                {
                                    InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not delete rethinkdb file: " + filePath);
                                }
                            }
                        });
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
        /// Removes Views/tmp if it exists. Any failure is logged and swallowed, so the migration
        /// continues.
        /// </summary>
        private void RemoveRethinkDbTempDir(IUserConfig config)
        {
            try
            {
                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                var rethinkDbTempDir = fileSystem.CombinePath("Views", "tmp");
                if (fileSystem.FolderExists(config, rethinkDbTempDir))
                {
                    fileSystem.DeleteFolder(config, rethinkDbTempDir);
                }
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not delete rethinkdb tmp folder");
            }
        }

        /// <summary>
        /// Removes the Recovery/Snapshot folder and the Recovery/commitsno file, each only if
        /// present. One try covers both, so a failure on the folder skips the file.
        /// </summary>
        private void RemoveSnapshotFolder(IUserConfig config)
        {
            try
            {
                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                var snapshotPath = fileSystem.CombinePath("Recovery", "Snapshot");
                var commitsNoPath = fileSystem.CombinePath("Recovery", "commitsno");
                if(fileSystem.FolderExists(config, snapshotPath))
                {
                    fileSystem.DeleteFolder(config, snapshotPath);
                }
                if(fileSystem.FileExists(config, commitsNoPath))
                {
                    fileSystem.DeleteFile(config, commitsNoPath);
                }
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not delete snapshot folder");
            }
        }
    }
}
