/*
 * Supplies the crb update step as a no-op: UpdateFile receives the shared info, folder, mandate id
 * and file system and changes nothing.
 */
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Processors.Compta;
using Quanotra.Sync.Client.Cresus.Processors.Model;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Sync.Client.Cresus.Processors.Bacchus
{
    public class CresusCrbSyncUpdateProcessor : IUpdateProcessor
    {
        /// <inheritdoc/>
        public void UpdateFile(SharedInfo shared, FolderInfo facFolder, string mandateId, IFileSystem fileSystem)
        {
        }
    }
}
