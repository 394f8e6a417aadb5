namespace Quanotra.Synchro.Login.Storage
{
    using Quanotra.Synchro.Utility.IO.Model.FileSystem;
    using System;
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// Manage the persisted data for the credentials.
    /// </summary>
    public class LoginStorageTest : ILoginStorage
    {
        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static LoginStorageTest current;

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
        /// Initializes a new instance of the <see cref="LoginStorageTest"/> class.
        /// </summary>
        /// <param name="fileSystem">Virtual file system.</param>
        public LoginStorageTest(IFileSystem fileSystem, bool forceNew = false)
        {
            // forceNew replaces the shared instance, giving each test its own folders; without it
            // the first instance's folders are reused.
            if(current == default || forceNew)
            {
                // Unlike the production class, a null file system is not rejected here and fails
                // only when the folders are created.
                this.fileSystem = fileSystem;
                // A new GUID per instance, formatted without hyphens, keeps concurrent or repeated
                // tests from sharing token files under the temp folder.
                var local = Path.Combine(Path.GetTempPath(), "Quanotra", Guid.NewGuid().ToString("N"));
                syncFolder = Path.Combine(local, "Cresus Synchro");
                CreateTokenFolder();
                CreateTokenOAuthV2Folder();

                // Replacing current also redirects instances built earlier, because the accessors
                // read from current.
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
                    // The token file holds the user name, used as the account file name in the
                    // OAuthV2 folder.
                    var userName = await current.fileSystem.CreateReader(tokenFile).ReadFile().ConfigureAwait(false);
                    var account = Path.Combine(current.tokenOAuthV2Folder, userName);
                    return await current.fileSystem.CreateReader(account).ReadFile().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // A failed read clears the token file and the whole OAuthV2 folder so the next
                    // read returns null straight away.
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
            // Unlike the production class, no attributes are reset after writing the token or
            // account file here.
            var tokenWriter = current.fileSystem.CreateWriter(tokenFile);
            await tokenWriter.WriteFile(userName, false).ConfigureAwait(false);
            await tokenWriter.FlushAndClose().ConfigureAwait(false);

            var accountFile = Path.Combine(current.tokenOAuthV2Folder, userName);
            var accountWriter = current.fileSystem.CreateWriter(accountFile);
            await accountWriter.WriteFile(account, false).ConfigureAwait(false);
            await accountWriter.FlushAndClose().ConfigureAwait(false);
        }

        /// <summary>
        /// Delete OAuth V2 token file.
        /// </summary>
        public void DeleteAccount()
        {
            try
            {
                current.fileSystem.DeleteFile(current.tokenFile);
                // Removes every account in the folder; errors are ignored so repeated deletes do
                // not throw.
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
                    // Any read error falls through to null, the same as a missing key.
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
            // Only the key file has its attributes reset in this class.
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
