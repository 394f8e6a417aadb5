/*
 * Brings a user's stored data up to the store and model versions the running code supports,
 * reporting progress as doubles between 0 and 1. EnsureCorrectVersion runs the version checks once
 * per instance and remembers a failure. Migrate combines the store path, which chains one Migrator
 * per version step, with the model path, which recovers and backs up when the model's major
 * version is behind. When both finish, Migrate records the new versions and clears the remembered
 * failure. All work sits inside Observable.Create, so nothing runs until something subscribes.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model;
using Quanotra.Banking.Storage.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Quanotra.Banking.Infrastructure.Implementation.Migration
{
    internal class MigrationService :
        IMigrationService
    {
        private readonly InfrastructureContext Context;
        private readonly RecoveryService RecoveryService;
        /// <summary>
        /// The migrators have FromVersion 1, 2 and 3. GetMigratorsToApply picks them by
        /// FromVersion, so each version step needs exactly one entry here.
        /// </summary>
        private readonly Migrator[] Migrators;
        /// <summary>
        /// This is set before the checks run, so later calls never repeat the checks, even when the
        /// first call threw.
        /// </summary>
        private bool VersionChecked;
        /// <summary>
        /// Holds the exception from the first failed check so later calls can rethrow it. A
        /// successful Migrate sets it back to null, after which EnsureCorrectVersion returns
        /// normally.
        /// </summary>
        private Exception VersionException;

        public MigrationService(InfrastructureContext context, RecoveryService recoveryService)
        {
            this.Context = context;
            this.RecoveryService = recoveryService;
            this.Migrators = new Migrator[]
            {
                new V1Migrator(context, recoveryService),
                new V2Migrator(context, recoveryService),
                new V3Migrator(context, recoveryService)
            };
            this.VersionChecked = false;
            this.VersionException = null;
        }

        public void Dispose()
        {
        }

        public void EnsureCorrectVersion(IUserConfig config)
        {
            if (this.VersionChecked == false)
            {
                try
                {
                    this.VersionChecked = true;
                    Versioning.Instance.EnsureCorrectStoreVersion(config);
                    Versioning.Instance.EnsureCorrectModelVersion(config);
                }
                catch (Exception ex)
                {
                    this.VersionException = ex;
                    throw;
                }
            }
            else
            if (this.VersionException != null)
            {
                // Throwing the stored object again resets its stack trace to this line, but
                // callers still get the same exception as the first failure.
                throw this.VersionException;
            }
        }

        public IObservable<double> Migrate(IUserConfig config)
        {
            // Observable.Create defers everything, including the log line, until subscription, and
            // each new subscription runs the whole migration again.
            return Observable.Create<double>(observer =>
            {
                try
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::MigrationService - Migrating");

                    // Both child observables are built here but start work only when
                    // AggregateProgressions subscribes to them. Returning the inner subscription
                    // lets disposal of the outer one reach it.
                    return new List<IObservable<double>>()
                    {
                        this.MigrateStore(config),
                        this.MigrateModel(config)
                    }
                    .AggregateProgressions(0, 1)

                    .Subscribe(value => observer.OnNext(value),
                        ex =>
                        {
                            // An error from either path is wrapped in a single "Could not migrate"
                            // exception, and the version updates in the completion handler are
                            // skipped.
                            observer.OnError(new Exception("Could not migrate", ex));
                        },
                        () =>
                        {
                            try
                            {
                                // The store version is written before the model version. If the
                                // model update throws, the store version has already advanced and
                                // VersionException keeps its old value.
                                Versioning.Instance.UpdateStoreVersion(config);
                                Versioning.Instance.UpdateModelVersion(config);
                                this.VersionException = null;
                                observer.OnCompleted();
                            }
                            catch (Exception ex)
                            {
                                observer.OnError(new Exception("Could not migrate", ex));
                            }
                        });
                }
                catch (Exception ex)
                {
                    observer.OnError(new Exception("Could not migrate", ex));
                }
                return Disposable.Empty;
            })
            .ThrottleEx(TimeSpan.FromMilliseconds(200));
        }

        public IObservable<double> MigrateStore(IUserConfig config)
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    // GetMigratorsToApply runs at subscription time, so the store version is read
                    // then. Any exception from it, including Single finding no matching migrator,
                    // goes to OnError.
                    return this.GetMigratorsToApply(config)
                        .AggregateProgressions(0, 1)
                        .Subscribe(observer);
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                }
                return Disposable.Empty;
            });
        }

        public IObservable<double> MigrateModel(IUserConfig config)
        {
            return Observable.Create<double>(observer =>
            {
                try
                {
                    var currentModelVersion = Versioning.Instance.GetCurrentModelVersion(config);
                    var supportedModelVersion = Versioning.Instance.SupportedModelVersion;

                    // Only the major parts are compared. For example, current 2.5 against
                    // supported 3.0 triggers recovery and backup, while 3.1 against 3.4 just
                    // reports 1 and completes.
                    if (currentModelVersion.Major < supportedModelVersion.Major)
                    {
                        var recoverAndBackup = new List<IObservable<double>>()
                        {
                            this.RecoveryService.Recover(config, true),
                            this.RecoveryService.Backup(config, true)
                        }
                        .AggregateProgressions(0, new double[] { 0.9, 0.1 });

                        recoverAndBackup.Subscribe(evt => observer.OnNext(evt),
                            ex =>
                            {
                                observer.OnError(ex);
                            },
                            () =>
                            {
                                // V3Migrator treats an existing working flag in Recovery as an
                                // error state, so the flag is removed here after recovery and
                                // backup finish. Because throwError keeps its default, a failed
                                // deletion is only logged.
                                ServiceUtils.Instance.DeleteFlag(config, "Recovery", ServiceUtils.WorkingFlag);
                                observer.OnCompleted();
                            });
                    }
                    else
                    {
                        observer.OnNext(1);
                        observer.OnCompleted();
                    }
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                }
                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Builds one migration per version step, from the current store version up to but not
        /// including the supported one. For example, current 1 and supported 4 gives the migrators
        /// with FromVersion 1, 2 and 3, in that order. Equal versions give an empty list. Each
        /// Migrate call only builds a deferred observable.
        /// </summary>
        private IEnumerable<IObservable<double>> GetMigratorsToApply(IUserConfig config)
        {
            var observables = new List<IObservable<double>>();

            var currVersion = Versioning.Instance.GetCurrentStoreVersion(config);
            var supportedVersion = Versioning.Instance.SupportedStoreVersion;
            while (currVersion < supportedVersion)
            {
                observables.Add(this.Migrators.Single(migrator => migrator.FromVersion == currVersion).Migrate(config));
                currVersion++;
            }

            return observables;
        }
    }
}
