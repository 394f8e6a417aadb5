using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Storage.Store;
using System;
using System.Threading.Tasks;

namespace Quanotra.Banking.Infrastructure.Implementation.Migration
{
    /// <summary>
    /// This is the StoreMigrator. It removes the store if it exists.
    /// </summary>
    internal class StoreMigrator
    {

        #region Singleton implementation

        private static StoreMigrator instance = null;

        /// <summary>
        /// Returns the singleton instance of the 'StoreMigrator'
        /// </summary>
        public static StoreMigrator Instance
        {
            get
            {
                // Unsynchronized lazy creation, as in Versioning.
                if (instance == null)
                {
                    instance = new StoreMigrator();
                }

                return instance;
            }
        }

        /// <summary>
        /// Disable default constructor because of the singleton pattern
        /// </summary>
        private StoreMigrator() { /* Empty */}

        #endregion

        /// <summary>
        /// Removes the store
        /// </summary>
        public void RemoveStore(IUserConfig config)
        {
            // Only failures in resolving the factory or in Exists are caught here; they are logged
            // and not rethrown.
            try
            {
                IStoreFactory storeFactory = InterfaceProvider.Provide<IStoreFactory>();

                // With no existing store nothing is started.
                if (storeFactory.Exists(config))
                {
                    // Fire-and-forget: the task is not awaited, so RemoveStore returns before
                    // removal finishes and errors from Remove never reach the catch below.
                    Task.Run(() => storeFactory.Remove(config));
                }
            }
            catch (Exception e)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Infrastructure::StoreMigrator - Could not remove store");
                InterfaceProvider.Provide<ILogger>().WriteLine(config, e.Message);
                InterfaceProvider.Provide<ILogger>().WriteLine(config, e.StackTrace);
            }
        }
    }
}
