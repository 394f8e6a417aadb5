/*
 * Base for save migrators, each of which moves an unpacked save in a temporary folder up one step
 * from FromVersion. Subclasses do the work in Migrate, and UpdateSaveVersions rewrites the two
 * version markers that Versioning checks, writing them inside the temporary folder instead of the
 * live store.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model;
using System;
using System.Globalization;
using System.IO;
using System.Reactive;

namespace Quanotra.Banking.Infrastructure.Implementation.Backup
{
    internal abstract class SaveMigrator
    {
        #region Constructors 

        public SaveMigrator(int fromVersion)
        {
            this.FromVersion = fromVersion;
        }

        #endregion

        #region Public Properties 

        public int FromVersion { get; }

        #endregion

        public abstract IObservable<double> Migrate(IUserConfig config, string tempFolder);

        protected void UpdateSaveVersions(IUserConfig config, string tempFolder, int newStoreVersion, ModelVersion newModelVersion)
        {
            var files = Base.InterfaceProvider.Provide<Banking.Storage.File.IFileSystem>();
            var writer = Base.InterfaceProvider.Provide<Banking.Storage.File.IFileWriter>();

            var storeVersionFile = files.CombinePath(tempFolder, "version");
            var modelVersionFile = files.CombinePath(tempFolder, "model-version");
            
            // The store number is written in invariant culture and the model version in its own
            // string form, so both markers parse back the same way whatever the current culture
            // is.
            writer.Write(config, storeVersionFile, newStoreVersion.ToString(CultureInfo.InvariantCulture), false);
            writer.Write(config, modelVersionFile, newModelVersion.ToString(), false);
        }
    }
}
