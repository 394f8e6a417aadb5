/*
 * Moves an unpacked save from store version 1 to 2 by rewriting only its version markers, to store
 * 2 and model 1.0, and reports the result through an observable.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Quanotra.Banking.Infrastructure.Implementation.Backup
{
    internal class V1SaveMigrator : SaveMigrator
    {
        #region Constructors 

        public V1SaveMigrator() : base(1)
        {
        }

        #endregion

        #region Public Methods 

        public override IObservable<double> Migrate(IUserConfig config, string tempFolder)
        {
            // The body runs again for each subscription, so nothing is written until someone
            // subscribes, and it finishes before Subscribe returns. No progress values are sent,
            // only completion or an error.
            return Observable.Create<double>(
                observer =>
                    {
                        try
                        {
                            InterfaceProvider.Provide<Banking.Storage.Log.ILogger>().WriteLine(
                                config,
                                "Infrastructure::BackupService - Migrating save from version 1 to version 2");

                            //
                            // Set the store version number to 2 and the model version to 1_0. No other
                            // updates are made to the saved entities.
                            //

                            UpdateSaveVersions(
                                config,
                                tempFolder,
                                2,
                                new Banking.Model.ModelVersion(1, 0));

                            observer.OnCompleted();
                        }
                        catch (Exception e)
                        {
                            // The error names this step's versions and keeps the original
                            // exception as inner, so the caller can tell which migration failed.
                            observer.OnError(new Exception("Could not migrate save from version 1 to version 2", e));
                        }

                        // The work is already done at this point, so disposing has nothing to
                        // cancel.
                        return Disposable.Empty;
                    });
        }

        #endregion
    }
}
