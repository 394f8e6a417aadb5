/*
 * Moves an unpacked save from store version 3 to 4 by rewriting its markers to store 4 and model
 * 1.1. These are the values Versioning supports, so after this step the save passes both version
 * checks.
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
    internal class V3SaveMigrator : SaveMigrator
    {
        #region Constructors 

        public V3SaveMigrator() : base(3)
        {
        }

        #endregion

        #region Public Methods 

        public override IObservable<double> Migrate(IUserConfig config, string tempFolder)
        {
            // The work runs at subscription time and finishes before Subscribe returns, signalling
            // only completion or an error and no progress values.
            return Observable.Create<double>(
                observer =>
                    {
                        try
                        {
                            InterfaceProvider.Provide<Storage.Log.ILogger>().WriteLine(
                                config,
                                "Infrastructure::BackupService - Migrating save from version 3 to version 4");

                            //
                            // To upgrade a save from version 3 to version 4, we just update the version numbers.
                            //
                            UpdateSaveVersions(
                                config,
                                tempFolder,
                                4, 
                                new Banking.Model.ModelVersion(1, 1));

                            observer.OnCompleted();
                        }
                        catch (Exception e)
                        {
                            // Wraps any logging or write failure in a message that names this step
                            // and keeps the cause as the inner exception.
                            observer.OnError(new Exception("Could not migrate save from version 3 to version 4", e));
                        }

                        // There is nothing left running to cancel, so disposal does nothing.
                        return Disposable.Empty;
                    });
        }

        #endregion
    }
}
