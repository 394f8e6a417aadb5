namespace Quanotra.Synchro.Login.Storage
{
    using Quanotra.Synchro.Utility.IO.Model.FileSystem;
    using System;
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// Manage the persisted data for the credentials using WESTEROS passeport in read only mode.
    /// </summary>
    public class LoginWesterosStorage : ILoginStorage
    {
        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static LoginWesterosStorage current;

        /// <summary>
        /// Define the folder path where token data will be stored.
        /// </summary>
        private string syncFolder;

        /// <summary>
        /// Define the full path name of the token.
        /// </summary>
        private string tokenFile;

        /// <summary>
        /// Define the folder path where token data are stored.
        /// </summary>
        private string tokenFolder;

        /// <summary>
        /// Virtual file system. This allow support of true and memory path system.
        /// </summary>
        private IFileSystem fileSystem;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginWesterosStorage"/> class.
        /// </summary>
        /// <param name="fileSystem">Virtual file system.</param>
        public LoginWesterosStorage(IFileSystem fileSystem)
        {
            // Only the first instance stores the paths; all members read them through the static
            // current.
            if (current == default)
            {
                _ = this.fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));

                var local = Path.Combine(this.fileSystem.GetLocalAppDataPath(), "Quanotra");
                syncFolder = Path.Combine(local, "Cresus Synchro");

                // The token lives under the roaming app-data folder, apart from the local Tokens
                // folder that holds only the key.
                var appData = this.fileSystem.GetAppDataPath();
                var quanotra = Path.Combine(appData, "quanotra", "synchro", "var", "passport");
                tokenFile = Path.Combine(quanotra, "user.tkn");
                // Only the key folder is created; the passport folder is not, so SaveAccount fails
                // if it does not already exist.
                CreateTokenFolder();

                current = this;
            }
        }

        /// <summary>
        /// Create account manager token folder.
        /// </summary>
        private void CreateTokenFolder()
        {
            tokenFolder = Path.Combine(syncFolder, "Tokens");
            fileSystem.CreateDirectory(tokenFolder);
        }

        /// <summary>
        /// Get token in reader mode.
        /// </summary>
        /// <returns>Return the token.</returns>
        public async Task<string> GetAccount()
        {
            // Read-only use: the token is returned as stored, with no user-name lookup.
            if (current.fileSystem.FileExists(current.tokenFile))
            {
                try
                {
                    // Read errors give null and, unlike the other storages, leave the token file
                    // in place.
                    return await current.fileSystem.CreateReader(current.tokenFile).ReadFile().ConfigureAwait(false);
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Save token.
        /// </summary>
        public async Task SaveAccount(string account, string userName)
        {
            // userName is ignored; the account text is the whole token file content.
            var tokenWriter = current.fileSystem.CreateWriter(current.tokenFile);
            await tokenWriter.WriteFile(account, false).ConfigureAwait(false);
            await tokenWriter.FlushAndClose().ConfigureAwait(false);
            // Clears flags like read-only so the file can be overwritten next time.
            File.SetAttributes(current.tokenFile, FileAttributes.Normal);
        }

        /// <summary>
        /// Delete account from WESTEROS passport is not supported.
        /// </summary>
        public void DeleteAccount()
        {
        }

        /// <summary>
        /// Get stored key.
        /// </summary>
        /// <returns>Return the stored key.</returns>
        public async Task<string> GetKey()
        {
            if (current.fileSystem.FileExists(keyFile))
            {
                try
                {
                    // A key that cannot be read is treated as missing, and null is returned.
                    return await current.fileSystem.CreateReader(current.keyFile).ReadFile().ConfigureAwait(false);
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Save a key.
        /// </summary>
        /// <param name="key">Key to save.</param>
        public async Task SaveKey(string key)
        {
            var keyWriter = current.fileSystem.CreateWriter(keyFile);
            await keyWriter.WriteFile(key, false).ConfigureAwait(false);
            await keyWriter.FlushAndClose().ConfigureAwait(false);
            File.SetAttributes(keyFile, FileAttributes.Normal);
        }

        /// <summary>
        /// Return the full path of the login token file.
        /// </summary>
        public string TokenFilePath => current.tokenFile;

        /// <summary>
        /// Return file keys full path.
        /// </summary>
        private string keyFile => Path.Combine(current.tokenFolder, "auth.key");
    }
}
