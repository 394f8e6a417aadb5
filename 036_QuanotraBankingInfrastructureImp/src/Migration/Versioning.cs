/*
 * Checks the store's "version" and "model-version" marker files against the versions this build
 * supports, using file, reader, writer and logger services taken from InterfaceProvider. Missing
 * markers are created with the supported values. A match returns quietly, and any other value
 * throws AutoMigrationException or VersionException for the caller to act on. UpdateStoreVersion
 * and UpdateModelVersion stamp the supported values once a store has been brought up to date. The
 * save migrators write the same two marker names, but inside a temporary folder.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Infrastructure.Exceptions;
using Quanotra.Banking.Infrastructure.Implementation.Migration;
using Quanotra.Banking.Model;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;

#nullable enable

namespace Quanotra.Banking.Infrastructure.Implementation.Migration
{
    internal class Versioning
    {
        /// <summary>
        /// The store number every check compares against, written as an invariant-culture integer.
        /// </summary>
        public readonly int SupportedStoreVersion = 4;
        /// <summary>
        /// The model version every model check compares against, with equality and ordering taken
        /// from ModelVersion's own operators.
        /// </summary>
        public ModelVersion SupportedModelVersion = new ModelVersion(1, 1);

        /// <summary>
        /// Each pair is a start and end store version. It only counts when the start equals the
        /// store's current version and the end equals SupportedStoreVersion exactly.
        /// </summary>
        private readonly IEnumerable<Tuple<int, int>> StoreAutoMigrationRanges = new List<Tuple<int, int>>
        {
            new Tuple<int, int>(1, 2),
        };

        /// <summary>
        /// Empty, so ShouldAutomigrateModel always returns false and a model mismatch always ends
        /// in a VersionException.
        /// </summary>
        private readonly IEnumerable<Tuple<ModelVersion, ModelVersion>> ModelAutoMigrationRanges =
            new List<Tuple<ModelVersion, ModelVersion>>
            {
            };

        /// <summary>
        /// Private, so the only instance comes from Instance.
        /// </summary>
        private Versioning()
        {
        }

        public void EnsureCorrectStoreVersion(IUserConfig config)
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(
                config,
                $"Infrastructure::Versioning - Checking store version. Supported one is {this.SupportedStoreVersion}");

            var files = InterfaceProvider.Provide<IFileSystem>();
            var writer = InterfaceProvider.Provide<IFileWriter>();

            // A store with no marker is treated as new and stamped with the supported version, so
            // it passes without being parsed.
            if (!files.FileExists(config, "version"))
            {
                writer.Write(config, "version", this.SupportedStoreVersion.ToString(CultureInfo.InvariantCulture).ToUTF8Bytes());
                return;
            }

            // A read or parse failure here goes straight out of this method, because
            // GetCurrentStoreVersion passes it on.
            var currentStoreVersion = this.GetCurrentStoreVersion(config);

            InterfaceProvider.Provide<ILogger>().WriteLine(
                config,
                $"Infrastructure::Versioning - Current store version is {currentStoreVersion}");

            // Equal versions need no action. Past this point the version is unequal, so at least
            // one of the throws below always fires.
            if (currentStoreVersion == this.SupportedStoreVersion)
            {
                return;
            }

            // Automigration is tested before the newer and older checks, so a listed range takes
            // priority over the OldStoreVersion error.
            if (this.ShouldAutomigrateStore(currentStoreVersion))
            {
                throw new AutoMigrationException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Should automigrate store from version {0} to version {1}",
                        currentStoreVersion,
                        this.SupportedStoreVersion));
            }

            // A newer store is rejected as unsupported instead of being downgraded. For example,
            // version 5 against 4 ends here.
            if (currentStoreVersion > this.SupportedStoreVersion)
            {
                throw new VersionException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Store version ({0}) is newer than supported version ({1})",
                        currentStoreVersion,
                        this.SupportedStoreVersion),
                    VersionException.Errors.UnsupportedStoreVersion);
            }

            // For example, store version 3 against 4 ends here with OldStoreVersion, because no
            // listed range starts at 3 and ends at 4.
            if (currentStoreVersion < this.SupportedStoreVersion)
            {
                throw new VersionException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Store version ({0}) is older than supported version ({1})",
                        currentStoreVersion,
                        this.SupportedStoreVersion),
                    VersionException.Errors.OldStoreVersion);
            }
        }

        public void EnsureCorrectModelVersion(IUserConfig config)
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(
                config,
                $"Infrastructure::Versioning - Checking model version. Supported one is {this.SupportedModelVersion}");

            var files = InterfaceProvider.Provide<IFileSystem>();
            var writer = InterfaceProvider.Provide<IFileWriter>();

            // As with the store marker, a missing model marker is written with the supported
            // version and accepted.
            if (!files.FileExists(config, "model-version"))
            {
                writer.Write(config, "model-version", this.SupportedModelVersion.ToString().ToUTF8Bytes());
                return;
            }

            // Unlike the store check, a corrupt marker does not throw here. GetCurrentModelVersion
            // rewrites it and returns the supported value, so the check below passes.
            var currentModelVersion = this.GetCurrentModelVersion(config);

            InterfaceProvider.Provide<ILogger>().WriteLine(
                config,
                $"Infrastructure::Versioning - Current model version is {currentModelVersion}");

            if (currentModelVersion == this.SupportedModelVersion)
            {
                return;
            }

            // Tested before the ordering checks, in the same order as the store check, though the
            // empty range list means it never matches.
            if (this.ShouldAutomigrateModel(currentModelVersion))
            {
                throw new AutoMigrationException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Should automigrate model from version {0} to version {1}",
                        currentModelVersion,
                        this.SupportedModelVersion));
            }

            // Ordering comes from ModelVersion's comparison operators. For example, 1.2 against
            // 1.1 is rejected here as newer.
            if (currentModelVersion > this.SupportedModelVersion)
            {
                throw new VersionException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Model version ({0}) is newer than supported version ({1})",
                        currentModelVersion,
                        this.SupportedModelVersion),
                    VersionException.Errors.UnsupportedStoreVersion);
            }

            if (currentModelVersion < this.SupportedModelVersion)
            {
                throw new VersionException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Model version ({0}) is older than supported version ({1})",
                        currentModelVersion,
                        this.SupportedModelVersion),
                    VersionException.Errors.OldStoreVersion);
            }
        }

        /// <summary>
        /// An unreadable or unparsable marker is left as it is and the read or parse error is
        /// passed to the caller, so a corrupt marker fails the version check.
        /// </summary>
        public int GetCurrentStoreVersion(IUserConfig config)
        {
            try
            {
                // The marker is read through IFileReader and parsed with invariant culture, so
                // digits only, such as "4", parse.
                return int.Parse(InterfaceProvider.Provide<IFileReader>().Read(config, "version"), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Corrupt or unreadable content is rewritten and the supported version is returned.
        /// </summary>
        public ModelVersion GetCurrentModelVersion(IUserConfig config)
        {
            try
            {
                // The marker text goes through ModelVersion.Parse. Any exception from the read or
                // the parse is handled below.
                return ModelVersion.Parse(InterfaceProvider.Provide<IFileReader>().Read(config, "model-version"));
            }
            catch (Exception)
            {
                // The marker is overwritten before returning, so the next read finds valid
                // content. This also removes the stored value that could not be read.
                InterfaceProvider.Provide<IFileWriter>().Write(
                    config,
                    "model-version",
                    this.SupportedModelVersion.ToString().ToUTF8Bytes());

                return this.SupportedModelVersion;
            }
        }

        /// <summary>
        /// Stamps the supported store version regardless of what the marker held, so it should
        /// follow a successful migration.
        /// </summary>
        public void UpdateStoreVersion(IUserConfig config)
        {
            var writer = InterfaceProvider.Provide<IFileWriter>();

            InterfaceProvider.Provide<ILogger>().WriteLine(
                config,
                "Infrastructure::Versioning - Updating to store version " + this.SupportedStoreVersion);

            writer.Write(
                config,
                "version",
                this.SupportedStoreVersion.ToString(CultureInfo.InvariantCulture).ToUTF8Bytes());
        }

        /// <summary>
        /// Overwrites the model marker with the supported model version, whatever it held before.
        /// </summary>
        public void UpdateModelVersion(IUserConfig config)
        {
            var writer = InterfaceProvider.Provide<IFileWriter>();

            InterfaceProvider.Provide<ILogger>().WriteLine(
                config,
                "Infrastructure::Versioning - Updating to model version " + this.SupportedModelVersion);

            writer.Write(config, "model-version", this.SupportedModelVersion.ToString().ToUTF8Bytes());
        }

        private bool ShouldAutomigrateStore(int currentStoreVersion)
        {
            // Both ends must match. A range ending below SupportedStoreVersion never triggers,
            // even if it starts at the current version.
            return this.StoreAutoMigrationRanges.Any(
                range => range.Item1 == currentStoreVersion &&
                         range.Item2 == this.SupportedStoreVersion);
        }

        private bool ShouldAutomigrateModel(ModelVersion currentModelVersion)
        {
            // Compares both ends with ModelVersion equality against the range list.
            return this.ModelAutoMigrationRanges.Any(
                range => range.Item1 == currentModelVersion &&
                         range.Item2 == this.SupportedModelVersion);
        }

        #region Singleton

        private static Versioning instance;

        /// <summary>
        /// Created the first time it is read and reused on every later read.
        /// </summary>
        public static Versioning Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Versioning();
                }

                return instance;
            }
        }

        #endregion
    }
}
