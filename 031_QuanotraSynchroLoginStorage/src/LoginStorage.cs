namespace Quanotra.Synchro.Login.Storage
{
    using Quanotra.Synchro.Utility.IO.Model.FileSystem;
    using System;
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// Manage the persisted data for the credentials.
    /// </summary>
    public class LoginStorage : ILoginStorage
    {
        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static LoginStorage current;

        /// <summary>
        /// Define the folder path where token data are stored.
        /// </summary>
        private string syncFolder;

        /// <summary>
        /// Define the folder path where token data are stored.
        /// </summary>
        private string tokenFolder;

        /// <summary>
        /// Define the folder path where OAuth V2 token data are stored.
        /// </summary>
        private string tokenOAuthV2Folder;

        /// <summary>
        /// Virtual file system. This allow support of true and memory path system.
        /// </summary>
        private IFileSystem fileSystem;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginStorage"/> class.
        /// </summary>
        /// <param name="fileSystem">Virtual file system.</param>
        public LoginStorage(IFileSystem fileSystem)
        {
            // Only the first instance sets up the shared state; later instances leave their own
            // fields null and work only through the static current.
            if (current == default)
            {
                // The null check runs only on the first construction; later calls ignore the
                // argument, even a null one.
                _ = this.fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));

                var local = Path.Combine(this.fileSystem.GetLocalAppDataPath(), "Quanotra");
                syncFolder = Path.Combine(local, "Cresus Synchro");
                // Order matters: the OAuthV2 folder is built from tokenFolder, so this must run
                // first.
                CreateTokenFolder();
                CreateTokenOAuthV2Folder();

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
        /// Create account manager OAuthV2 token folder.
        /// </summary>
        private void CreateTokenOAuthV2Folder()
        {
            tokenOAuthV2Folder = Path.Combine(tokenFolder, "OAuthV2");
            fileSystem.CreateDirectory(tokenOAuthV2Folder);
        }

        /// <summary>
        /// Get account from OAuth V2 file using username option to refine account analysis.
        /// </summary>
        /// <returns>Return the account.</returns>
        public async Task<string> GetAccount()
        {
            if (current.fileSystem.FileExists(tokenFile))
            {
                try
                {
                    // The token file holds only the user name, which is then used as the file name
                    // of the account file.
                    var userName = await current.fileSystem.CreateReader(current.tokenFile).ReadFile().ConfigureAwait(false);
                    var account = Path.Combine(current.tokenOAuthV2Folder, userName);
                    return await current.fileSystem.CreateReader(account).ReadFile().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // Any read failure, such as a missing account file or a user name that is not
                    // a valid file name, wipes the stored account so the next call starts clean.
                    DeleteAccount();
                }
            }

            return null;
        }

        /// <summary>
        /// Save account to OAuth V2 file using username option to refine account analysis.
        /// </summary>
        public async Task SaveAccount(string account, string userName)
        {
            // The token file is written before the account file, so a failure between the two
            // leaves a token with no account, which GetAccount then clears.
            var tokenWriter = current.fileSystem.CreateWriter(tokenFile);
            await tokenWriter.WriteFile(userName, false).ConfigureAwait(false);
            await tokenWriter.FlushAndClose().ConfigureAwait(false);
            // Resets attributes so flags like read-only or hidden do not block a later overwrite
            // or delete.
            File.SetAttributes(tokenFile, FileAttributes.Normal);

            // An empty or path-like user name changes where the account lands, since it becomes a
            // path segment.
            var accountFile = Path.Combine(current.tokenOAuthV2Folder, userName);
            var accountWriter = current.fileSystem.CreateWriter(accountFile);
            await accountWriter.WriteFile(account, false).ConfigureAwait(false);
            await accountWriter.FlushAndClose().ConfigureAwait(false);
            File.SetAttributes(accountFile, FileAttributes.Normal);
        }

        /// <summary>
        /// Delete OAuth V2 token file.
        /// </summary>
        public void DeleteAccount()
        {
            try
            {
                // Deleting the whole OAuthV2 folder removes every saved account, not just the
                // current one; errors are swallowed so deleting twice is harmless.
                current.fileSystem.DeleteFile(current.tokenFile);
                current.fileSystem.DeleteDirectory(current.tokenOAuthV2Folder);
            }
            catch (Exception)
            {
            }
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
                    // Read errors give null, the same as a missing key.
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
        public string TokenFilePath => tokenFile;

        /// <summary>
        /// Return file token full path.
        /// </summary>
        private string tokenFile => Path.Combine(current.tokenFolder, "token.login");

        /// <summary>
        /// Return file keys full path.
        /// </summary>
        private string keyFile => Path.Combine(current.tokenFolder, "auth.key");
    }
}
