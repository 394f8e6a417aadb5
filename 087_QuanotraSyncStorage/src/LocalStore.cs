/*
 * Builds a fixed per-user application data tree rooted in the local app data folder and exposes
 * its paths. The constructor calls the Create methods in a fixed order because each one combines
 * its path from a field set by an earlier one, for example Catalog from syncFolder and OAuth from
 * tokenFolder. Reordering them would pass a null field to Path.Combine, which throws. Current
 * lazily builds one shared instance on first access, and the getters return the paths recorded
 * during construction.
 */
using Quanotra.Utility;
using System.IO;
using System.Runtime.InteropServices;

namespace Quanotra.Sync.Storage
{
    /// <summary>
    /// Builds the per-user application data tree: Quanotra/Cresus Synchro/ containing Catalog,
    /// Tokens/{LibCreAct,OAuth,OAuthV2}, Local Store and BackupLog.
    /// </summary>
    public class LocalStore
    {
        #region Constructor
        public LocalStore()
        {
            Trace.WriteLine(">>>> Sync.LocalStore( Create sync environment )");

            this.CreateQuanotraFolder();
            this.CreateSyncFolder();
            this.CreateCatalogFolder();
            this.CreateTokenFolder();
            this.CreateTokenLibCreActFolder();
            this.CreateTokenOAuthFolder();
            this.CreateTokenOAuthV2Folder();
            this.CreateLocalStore();
            this.CreateBackupLogFolder();
        }
        #endregion

        /// <summary>
        /// Each path field is set once, by its Create method during construction, and is not
        /// assigned anywhere else.
        /// </summary>
        private string quanotraFolder;
        private string syncFolder;
        private string catalogFolder;
        private string tokenFolder;
        private string tokenLibCreActFolder;
        private string tokenOAuthFolder;
        private string tokenOAuthV2Folder;
        private string localStoreFolder;
        private string backupLogFolder;
        /// <summary>
        /// Backing field for Current; it stays null until Current is first read.
        /// </summary>
        private static LocalStore current;

        /// <summary>
        /// Every read after the first returns the same instance, so through this property the
        /// folders are checked and created once. Constructing a LocalStore directly makes a
        /// separate instance and checks the folders again.
        /// </summary>
        public static LocalStore Current
        {
            get
            {
                if (LocalStore.current == null)
                {
                    LocalStore.current = LocalStore.CreateDefault();
                }

                return LocalStore.current;
            }
        }
        public string QuanotraFolder { get => this.quanotraFolder; }
        public string SyncFolder { get => this.syncFolder; }
        public string CatalogFolder { get => this.catalogFolder; }
        public string TokenFolder { get => this.tokenFolder; }
        public string TokenLibCreActFolder { get => this.tokenLibCreActFolder; }
        public string TokenOAuthFolder { get => this.tokenOAuthFolder; }
        public string TokenOAuthV2Folder { get => this.tokenOAuthV2Folder; }
        public string LocalStoreFolder { get => this.localStoreFolder; }
        public string BackupLogFolder { get => this.backupLogFolder; }

        /// <summary>
        /// On Windows this returns the LocalAppData environment variable as it is. Elsewhere it
        /// appends .local/share/ to HOME, so HOME "/home/u" gives "/home/u/.local/share/". No
        /// directory is created here.
        /// </summary>
        public static string GetLocalAppDataPath()
        {
            string                                      appData = "";

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                appData = System.Environment.GetEnvironmentVariable("LocalAppData");
            }
            else
            {
                appData = System.Environment.GetEnvironmentVariable("HOME");
                appData = Path.Combine(appData, ".local/share/");
            }

            return appData;
        }

        private void CreateQuanotraFolder()
        {
            string                      appData = LocalStore.GetLocalAppDataPath();

            // Root of the tree; every other folder is nested beneath this one.
            this.quanotraFolder = Path.Combine(appData, "Quanotra");
            this.CreateDirectory(this.quanotraFolder);
        }

        private void CreateSyncFolder()
        {
            this.syncFolder = Path.Combine(this.quanotraFolder, "Cresus Synchro");
            this.CreateDirectory(this.syncFolder);
        }

        private void CreateCatalogFolder()
        {
            this.catalogFolder = Path.Combine(this.syncFolder, "Catalog");
            this.CreateDirectory(this.catalogFolder);
        }

        private void CreateTokenFolder()
        {
            this.tokenFolder = Path.Combine(this.syncFolder, "Tokens");
            this.CreateDirectory(this.tokenFolder);
        }

        private void CreateTokenLibCreActFolder()
        {
            this.tokenLibCreActFolder = Path.Combine(this.tokenFolder, "LibCreAct");
            this.CreateDirectory(this.tokenLibCreActFolder);
        }

        private void CreateTokenOAuthFolder()
        {
            this.tokenOAuthFolder = Path.Combine(this.tokenFolder, "OAuth");
            this.CreateDirectory(this.tokenOAuthFolder);
        }

        private void CreateTokenOAuthV2Folder()
        {
            this.tokenOAuthV2Folder = Path.Combine(this.tokenFolder, "OAuthV2");
            this.CreateDirectory(this.tokenOAuthV2Folder);
        }

        private void CreateLocalStore()
        {
            this.localStoreFolder = Path.Combine(this.syncFolder, "Local Store");
            this.CreateDirectory(this.localStoreFolder);
        }

        private void CreateBackupLogFolder()
        {
            this.backupLogFolder = Path.Combine(this.syncFolder, "BackupLog");
            this.CreateDirectory(this.backupLogFolder);
        }

        /// <summary>
        /// Folders that already exist are skipped, so building another LocalStore leaves existing
        /// contents in place.
        /// </summary>
        private void CreateDirectory(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }

        /// <summary>
        /// Used only by Current to build the shared instance.
        /// </summary>
        private static LocalStore CreateDefault()
        {
            return new LocalStore();
        }
    }
}
