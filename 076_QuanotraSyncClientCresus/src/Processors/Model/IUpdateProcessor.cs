/*
 * Declares updating a local folder's files from the final shared info through a file system.
 */
using Quanotra.Mandate.Model.Structure;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Sync.Client.Cresus.Processors.Model
{
    public interface IUpdateProcessor
    {
        void UpdateFile(SharedInfo shared, FolderInfo info, string mandateId, IFileSystem fileSystem);
    }
}
