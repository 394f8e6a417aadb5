using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Processors.Model;
using Quanotra.Sync.Client.ExchangeFiles;
using Quanotra.Sync.Storage;
using Quanotra.Utility;
using Quanotra.Utility.Crc32;

namespace Quanotra.Sync.Client.Cresus.Processors.Compta
{
    /// <summary>
    /// Target side for compta exchange files: for each local non-Cre/Mch folder, downloads every
    /// shared file whose local copy is missing or has a different CRC32.
    /// </summary>
    public class CresusCreSyncTargetProcessor : ISyncProcessor
    {
        #region Constructor

        private readonly SyncEngine engine;

        public CresusCreSyncTargetProcessor(SyncEngine engine)
        {
            this.engine = engine;
        }

        #endregion Constructor

        /// <inheritdoc />
        public async Task<IProcessorResponse> SyncFolder(SharedInfo shared, FolderInfo info, string mandateId, MandateType mandateType, CancellationToken ct, bool force = false)
        {
            // With no local machine entry there is nothing to download into, so the shared info is
            // returned unchanged.
            var machine = shared.GetLocal(this.engine.Host.MachineId) as MachineInfo;
            if (machine == null)
            {
                return new TargetResponse(shared);
            }

            foreach (var folder in machine.Folders)
            {
                // Cre and Mch folders are skipped here; only the other local folders receive
                // exchange files from a cre.
                if (folder.ProcessorType == ProcessorType.Cre || folder.ProcessorType == ProcessorType.Mch)
                {
                    continue;
                }

                // Iteration directly on the shared -> a crb need an export from a cre
                var creFolders = InternalFolder.GetExchangeFolders(folder.Path, mandateId);

                foreach (var file in info.Files)
                {
                    var exInfo = "";
                    var isTcc = file.IsTcc();
                    // Stays 0 when no local copy exists; the empty exInfo check below triggers the
                    // download in that case regardless of the CRC.
                    var hostCrc32 = (uint)0;

                    if (this.VerifyExchangeFile(creFolders, info.Id, file.ItemName, out exInfo))
                    {
                        // A local tcc file that already exists is never overwritten by a download.
                        if (isTcc)
                        {
                            continue;
                        }

                        // gets the current file crc32
                        using (var stream = new System.IO.FileStream(exInfo, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                        {
                            hostCrc32 = await Crc32.ComputeChecksum(stream);
                        }
                    }

                    // compares crc
                    if (exInfo == "" || file.Crc32 != hostCrc32)
                    {
                        Trace.WriteLine($"-> Sync.CreTargetProcessor(download {file.ItemName})");
                        await this.DownloadExchangeFile(folder.Path, info.Id, file.ItemName, mandateId, ct);
                    }
                }
            }

            return new TargetResponse(shared);
        }

        /// <summary>
        /// Looks for itemName among the top-level files of the exchange folder mapped to folderId;
        /// filePath stays empty when the folder is unknown or no file matches.
        /// </summary>
        private bool VerifyExchangeFile(Dictionary<string, string> allExchangeFolder, string folderId, string itemName, out string filePath)
        {
            var folderExist = allExchangeFolder.Keys.Contains(folderId);
            filePath = "";
            var valid = false;

            if (folderExist)
            {
                var folderPath = allExchangeFolder[folderId];

                // check if exname is equal to existing folder item name
                foreach (var file in this.engine.FileSystem.GetFiles(folderPath, "*", System.IO.SearchOption.TopDirectoryOnly))
                {
                    // exname might not be a file path yet as we might just need the file name here
                    if (FileAndDirectory.AreSameFile(System.IO.Path.GetFileName(file), itemName, file))
                    {
                        // does necessary further parsing and logic
                        valid = true;
                        filePath = file;
                        break;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// The bucket key is "folderId-itemName", the same form the source side uses for copied
        /// files.
        /// </summary>
        private async Task DownloadExchangeFile(string destinationFolder, string infoId, string itemName, string mandateId, CancellationToken ct)
        {
            // We create a temp file to download the file from the bucket
            var tmp = System.IO.Path.GetTempFileName();
            await this.engine.BucketAgent.DownloadFile(infoId + "-" + itemName, tmp, ct);

            if (!string.IsNullOrEmpty(tmp))
            {
                // We get the path of the file inside the folder sync/UID/id
                var exchangeFolder = InternalFolder.GetOrCreateExchangeId(destinationFolder, mandateId, infoId);
                var dst = System.IO.Path.Combine(exchangeFolder, itemName);

                // Refuses an item name that would resolve outside the exchange folder, such as one
                // containing "..".
                if (!IsInsideFolder(exchangeFolder, dst))
                {
                    TextFile.Delete(tmp);
                    return;
                }

                // Attributes are read before being reset so the downloaded file's original
                // attributes can be restored on the destination.
                var attributes = System.IO.File.GetAttributes(tmp);

                // We make the temp file and the destination file writable
                if (System.IO.File.Exists(dst))
                {
                    // A read-only destination would make the overwriting copy fail.
                    System.IO.File.SetAttributes(dst, System.IO.FileAttributes.Normal);
                }

                System.IO.File.SetAttributes(tmp, System.IO.FileAttributes.Normal);

                // copies
                TextFile.ExecuteCopyFile(tmp, dst, true);

                var attributeToSet = attributes;

                // Non-tcc files are left read-only so they are not edited locally; tcc files keep
                // their downloaded attributes.
                if (!System.IO.Path.GetExtension(itemName).ToLowerInvariant().Equals(".tcc")) // handles the case of unvalidated temporary file
                {
                    attributeToSet = attributes | System.IO.FileAttributes.ReadOnly;
                }

                System.IO.File.SetAttributes(dst, attributeToSet);
                TextFile.Delete(tmp);
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // The trailing separator stops a sibling like "folder2" from matching the prefix
            // "folder".
            var root = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            var full = System.IO.Path.GetFullPath(path);
            return full.StartsWith(root, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
