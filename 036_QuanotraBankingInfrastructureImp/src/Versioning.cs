using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Infrastructure.Exceptions;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using System;
using System.Globalization;

namespace Quanotra.Banking.Infrastructure.Implementation
{
    /// <summary>
    /// Manages version for the store.
    /// * Creates a version file if none exists
    /// * Checks if the versions matches
    /// * Updates the version if needed
    /// </summary>
    internal class Versioning
    {
        #region Singleton implementation

        private static Versioning instance = null;


        /// <summary>
        /// Returns the singleton instance of the 'Versioning'
        /// </summary>
        public static Versioning Instance
        {
            get
            {
                // Unsynchronized lazy creation; two threads reaching this at once can each build
                // an instance.
                if (instance == null)
                {
                    instance = new Versioning();
                }

                return instance;
            }
        } 

        #endregion

        #region Fields

        /// <summary>
        /// Raising this makes every older store take the "&lt;" branch on next startup, which
        /// rewrites the version file.
        /// </summary>
        private readonly int SupportedStoreVersion = 1;

        #endregion

        #region Constructor

        /// <summary>
        /// Disable default constructor because of the singleton pattern
        /// </summary>
        private Versioning()
        {
            // Empty
        } 

        #endregion

        #region Methods

        /// <summary>
        /// Check the store version. Create if not exists.
        /// </summary>
        public void EnsureCorrectVersion(IUserConfig config)
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::Versioning - Checking store version. Supported one is " + SupportedStoreVersion);

            IFileSystem fileSystem = InterfaceProvider.Provide<IFileSystem>();
            IFileWriter writer = InterfaceProvider.Provide<IFileWriter>();
            IFileReader reader = InterfaceProvider.Provide<IFileReader>();

            // A store without a version file is stamped with the supported version, here "1", as
            // UTF-8 text.
            if (!fileSystem.FileExists(config, "version"))
            {
                writer.Write(config, "version", SupportedStoreVersion.ToString().ToUTF8Bytes());
            }
            else
            {
                try
                {
                    // int.Parse uses the current culture; a file holding text that is not a whole
                    // number, like "abc" or "", lands in the FormatException handler below.
                    int storeVersion = int.Parse(reader.Read(config, "version"));

                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::Versioning - Current store version is " + storeVersion);

                    // A store written by a newer build, e.g. version 2 against supported 1, is
                    // refused and the version file is left as it is.
                    if (storeVersion > SupportedStoreVersion)
                    {
                        throw new VersionException(String.Format(CultureInfo.InvariantCulture, "Store version ({0}) is newer than supported version ({1})", storeVersion, SupportedStoreVersion));
                    }
                    else if (storeVersion < SupportedStoreVersion)
                    {
                        // Currently nothing to do

                        // Update the version
                        writer.Write(config, "version", SupportedStoreVersion.ToString().ToUTF8Bytes());
                    }

                }
                catch (FormatException)
                {
                    // An unreadable version is overwritten with the supported one, so the store is
                    // treated as current from then on, with no upgrade step.
                    writer.Write(config, "version", SupportedStoreVersion.ToString().ToUTF8Bytes());
                }
            }


        } 

        #endregion
    }
}
