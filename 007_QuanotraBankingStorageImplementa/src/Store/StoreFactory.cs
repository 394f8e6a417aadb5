/*
 * Checks for and deletes a user's "Store" folder, resolved through SystemPaths. Exists asks the
 * IFileSystem service, while removal logs the path and then walks the folder tree directly with
 * System.IO. It deletes files and subfolders depth-first, and each folder is removed once it is
 * empty.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Storage.Store;
using System.Globalization;
using System.IO;

namespace Quanotra.Banking.Storage.Implementation.Store
{
    using Base;
    using Implementation.File;

    internal class StoreFactory : IStoreFactory
    {
        public bool Exists(IUserConfig config)
        {
            var folder = SystemPaths.GetRealPath (config, "Store");

            return InterfaceProvider.Provide<IFileSystem> ().FolderExists (config, folder);
        }

        public void Remove(IUserConfig config)
        {
            var folder = SystemPaths.GetRealPath (config, "Store");

            InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Store - Removing immutable storage located at {0}", folder));

            DeleteRepoFolder (folder);
        }

        private void DeleteRepoFolder(string directory)
        {
            // A missing folder is skipped silently, so Remove can be called when nothing exists.
            if (Directory.Exists (directory))
            {
                foreach (var folder in Directory.EnumerateDirectories (directory))
                {
                    // Subfolders are handled first so each directory is empty by the time the
                    // non-recursive Directory.Delete runs on it.
                    this.DeleteRepoFolder (folder);
                }
                foreach (var file in Directory.EnumerateFiles (directory))
                {
                    // Resetting the attributes to Normal clears a read-only flag, which would
                    // otherwise make FileInfo.Delete throw.
                    var fileInfo = new FileInfo (file)
                    {
                        Attributes = FileAttributes.Normal
                    };

                    fileInfo.Delete ();
                }

                Directory.Delete (directory);
            }
        }
    }
}
