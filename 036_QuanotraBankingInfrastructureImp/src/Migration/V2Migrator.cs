/*
 * Upgrades the store from version 2 to 3. It deletes the Certificates and Urls folders and the
 * Recovery snapshot archive, drops the ImportedFiles table from the engine database, and reports
 * 0.2. It then rewrites the event store without FilesImported events and takes a backup, with
 * progress running from 0.2 to 1. The status is set to Migrating at the start and back to Started
 * on completion.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using NEventStore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Quanotra.Banking.Infrastructure.Implementation.Migration
{
    internal class V2Migrator :
        Migrator
    {
        public V2Migrator(InfrastructureContext context, RecoveryService recoveryService) : base(context, recoveryService, 2)
        {
        }

        public override IObservable<double> Migrate(IUserConfig config)
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::MigrationService - Migrating from version 2 to version 3");
                    this.Context.SetStatus("Migrating");

                    this.RemoveLegacyFolders(config);
                    this.RemoveSnapshot(config);

                    // Unlike the file removals above, a failure here is not swallowed. It reaches
                    // the outer catch and fails the step.
                    this.Context.EngineProvider.GetDb().DeleteTables(new string[] { "ImportedFiles" });

                    observer.OnNext(0.2);

                    return new List<IObservable<double>>()
                    {
                        FilterEvents(config),
                        this.RecoveryService.Backup(config, true)
                    }
                    .AggregateProgressions(0.2, 1)
                    .Subscribe(value => observer.OnNext(value),
                        ex =>
                        {
                            observer.OnError(ex);
                        },
                        () =>
                        {
                            try
                            {
                                this.Context.SetStatus("Started");
                                observer.OnCompleted();
                            }
                            catch (Exception ex)
                            {
                                observer.OnError(new Exception("Could not migrate from version 2 to version 3", ex));
                            }
                        });
                }
                catch (Exception ex)
                {
                    observer.OnError(new Exception("Could not migrate from version 2 to version 3", ex));
                }
                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Rewrites the event store through its Migrate method, using a per-commit function that
        /// lists the events to keep. The test is a plain text match on the serialized body. A body
        /// containing "Type":"FilesImported", exactly, with no spaces around the colon and a comma
        /// after, is dropped; every other event is kept. Each body has to be a string, because the
        /// as cast yields null otherwise and Contains then throws.
        /// </summary>
        private IObservable<double> FilterEvents(IUserConfig config)
        {
            return Context.EventStore.Migrate(config, (ICommit commit) =>
            {
                return commit.Events
                    .Where(evtMessage => (evtMessage.Body as string).Contains("\"Type\":\"FilesImported\",") == false)
                    .ToList();
            }
            );
        }

        /// <summary>
        /// Removes the Certificates and Urls folders if present. A failure on the first skips the
        /// second, and errors are only logged.
        /// </summary>
        private void RemoveLegacyFolders(IUserConfig config)
        {
            try
            {
                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                var certificatesFolder = fileSystem.CombinePath("Certificates");
                var urlsFolder = fileSystem.CombinePath("Urls");
                if (fileSystem.FolderExists(config, certificatesFolder))
                {
                    fileSystem.DeleteFolder(config, certificatesFolder);
                }
                if (fileSystem.FolderExists(config, urlsFolder))
                {
                    fileSystem.DeleteFolder(config, urlsFolder);
                }
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not delete legacy folders");
            }
        }

        /// <summary>
        /// Deletes Recovery/snapshot.zip if it exists, logging instead of throwing on failure.
        /// </summary>
        private void RemoveSnapshot(IUserConfig config)
        {
            try
            {
                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                var snapshotFile = fileSystem.CombinePath("Recovery", "snapshot.zip");
                if (fileSystem.FileExists(config, snapshotFile))
                {
                    fileSystem.DeleteFile(config, snapshotFile);
                }
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not delete snapshot");
            }
        }
    }
}
