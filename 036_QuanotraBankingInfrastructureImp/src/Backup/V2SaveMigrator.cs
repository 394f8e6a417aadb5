/*
 * Moves an unpacked save from store version 2 to 3, raising the model marker from the 1.0 that the
 * version 1 step writes to 1.1. The entities themselves are not touched.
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
    internal class V2SaveMigrator : SaveMigrator
    {
        #region Constructors 

        public V2SaveMigrator() : base(2)
        {
        }

        #endregion

        #region Public Methods 

        public override IObservable<double> Migrate(IUserConfig config, string tempFolder)
        {
            // Runs synchronously when subscribed and signals only completion or an error, with no
            // progress values. Each new subscription writes the markers again.
            return Observable.Create<double>(
                observer =>
                    {
                        try
                        {
                            InterfaceProvider.Provide<Storage.Log.ILogger>().WriteLine(
                                config,
                                "Infrastructure::BackupService - Migrating save from version 2 to version 3");

                            //
                            // Just update the version numbers that are checked within save files to reflect the upgrade
                            // to version 3.
                            UpdateSaveVersions(
                                config,
                                tempFolder,
                                3,
                                new Banking.Model.ModelVersion(1, 1));

                            observer.OnCompleted();
                        }
                        catch (Exception e)
                        {
                            // The failure is wrapped so the message names the 2 to 3 step while
                            // the inner exception keeps the real cause from logging or file
                            // writing.
                            observer.OnError(new Exception("Could not migrate save from version 2 to version 3", e));
                        }

                        // All writing has happened before this returns, so an empty disposable is
                        // enough.
                        return Disposable.Empty;
                    });
        }

        #endregion
    }
}
