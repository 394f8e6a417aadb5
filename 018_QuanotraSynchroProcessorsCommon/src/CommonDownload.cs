/*
 * Copies downloaded Abacus payroll files into a folder's exchange area, rewriting their
 * change-file header on the way. Download gathers Abacus and AbacusWithOptionPaie folders from the
 * shared state and the detached list. It then finds each non-.tcc file's local path in
 * downloadFiles and hands it to CopyDownloadedIntoExchange. That method writes the exchange copy
 * only when CRC32 checksums differ. SharedInfo is returned as received; the work is the files
 * written.
 */
namespace Quanotra.Synchro.Processors.Common
{
    using Obretec.Synchro.Model;
    using Quanotra.Synchro.Utility.IO.Model;
    using Quanotra.Synchro.Utility.IO.Model.FileSystem;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Quanotra.Synchro.Utility.IO.Manager;
    using Quanotra.Synchro.InternalFolder;
    using System.Text;

    public static class CommonDownload
    {
        /// <summary>
        /// Throws on a null folder or shared. A null detached also throws, from the LINQ Where
        /// call.
        /// </summary>
        public static async Task<SharedInfo> Download(
            FolderInfo folder,
            SharedInfo shared,
            IEnumerable<FolderInfo> detached,
            Dictionary<string, string> downloadFiles,
            IFileSystem fileSystem)
        {
            if (folder == null)
            {
                throw new ArgumentNullException(nameof(folder));
            }
            if (shared == null)
            {
                throw new ArgumentNullException(nameof(shared));
            }

            var allSharedFolders = shared.Folders.Where(f => f.ProcessorType == ProcessorType.Abacus || f.ProcessorType == ProcessorType.AbacusWithOptionPaie).ToList();
            var allDetached = detached.Where(f => f.ProcessorType == ProcessorType.Abacus || f.ProcessorType == ProcessorType.AbacusWithOptionPaie).ToList();
            // totalFolder is the same list as allSharedFolders, so AddRange extends that list; it
            // is a fresh ToList copy, so shared.Folders is not touched.
            var totalFolder = allSharedFolders;
            totalFolder.AddRange(allDetached);

            // The non-archived Abacus folder with the lowest DateRange supplies the .tcc file name
            // written into every copied file, including files of other folders.
            var updateCurrentFolder = shared.Folders
                .Where(f => f.ProcessorType == ProcessorType.Abacus || f.ProcessorType == ProcessorType.AbacusWithOptionPaie)
                .Where(f => !f.Archived)
                .OrderBy(f => f.DateRange)
                .FirstOrDefault();

            // With no such folder nothing is copied at all, even if downloadFiles has entries.
            if (updateCurrentFolder == null)
            {
                return shared;
            }

            var tccFileInfo = updateCurrentFolder.Files.Where(f => f.IsTcc()).FirstOrDefault();

            foreach (var folderDownload in totalFolder)
            {
                foreach (var fileDownload in folderDownload.Files)
                {
                    // The .tcc files themselves are never copied; their name is only referenced
                    // inside the rewritten files.
                    if (string.Equals(fileDownload.Extension, ".tcc", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // Keys are "<folder Id>-<ItemName>" compared ignoring case, e.g. folder "F1"
                    // and file "Data.txt" match key "f1-data.txt". Each lookup scans the whole
                    // dictionary.
                    var localPath = downloadFiles
                        .Where(d => string.Equals(d.Key, folderDownload.Id + "-" + fileDownload.ItemName, StringComparison.OrdinalIgnoreCase))
                        .Select(d => d.Value)
                        .FirstOrDefault();

                    // Files that have no downloaded local copy are skipped.
                    if (localPath == null)
                    {
                        Trace.WriteLine("---- SyncClient -> CommonDownload, Skip copy download");
                        continue;
                    }

                    await CopyDownloadedIntoExchange(folder.Path, fileSystem, folderDownload.Id, fileDownload.ItemName, localPath, tccFileInfo).ConfigureAwait(false);
                }
            }

            return shared;
        }

        /// <summary>
        /// Compares the existing exchange file with the downloaded file and, if they differ or no
        /// exchange file exists, writes a filtered copy through
        /// InternalFolderManager.AddToExchange.
        /// </summary>
        public static async Task CopyDownloadedIntoExchange(
            string folderPath,
            IFileSystem fileSystem,
            string localFolderId,
            string fileItemName,
            string localPath,
            FileInfo tccFileInfo)
        {
            if (fileSystem == null)
            {
                throw new ArgumentNullException(nameof(fileSystem));
            }
            var internalFolder = new InternalFolderManager(folderPath, fileSystem);
            var exchangeFile = internalFolder.GetFromExchange(localFolderId, fileItemName);

            var writeExchange = true;

            if (System.IO.File.Exists(exchangeFile))
            {
                Trace.WriteLine("---- SyncClient -> CommonDownload, start compute crc32");
                uint exchangeCrc32 = 0;

                // FileShare.ReadWrite lets the checksum be read while another process still has
                // the file open for writing.
                using (var stream = new System.IO.FileStream(exchangeFile, System.IO.FileMode.Open,
                        System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    exchangeCrc32 = await Crc32.ComputeChecksum(stream).ConfigureAwait(false);
                }
                Trace.WriteLine("---- SyncClient -> CommonDownload, crc32 computed");
                // If the local file is missing this stays 0, so the write is skipped only when the
                // exchange file's checksum is also 0.
                uint localCrc32 = 0;
                
                if (System.IO.File.Exists(localPath))
                {
                    using (var stream = new System.IO.FileStream(localPath, System.IO.FileMode.Open,
                        System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                    {
                        localCrc32 = await Crc32.ComputeChecksum(stream).ConfigureAwait(false);
                    }
                } 

                if (exchangeCrc32 == localCrc32)
                {
                    Trace.WriteLine($"---- SyncClient -> Crc between {exchangeFile} and {localPath} is the same");
                    writeExchange = false;
                }
            } 

            Trace.WriteLine($"---- SyncClient -> CommonDownload, writer exchange : {writeExchange}");
            var newLine = Environment.NewLine;
            if (writeExchange)
            {
                try
                {
                    // Fill exchange
                    Trace.WriteLine($"---- SyncClient -> CommonDownload, create reader {localPath}");
                    // The file is read and written as ISO-8859-1, so every byte maps to one
                    // character and accented text keeps its bytes.
                    var fs = fileSystem.CreateReader(localPath);
                    Trace.WriteLine($"---- SyncClient -> CommonDownload, data read {localPath}");
                    var data = fs.ReadLineByLine(Encoding.GetEncoding("iso-8859-1"), true);
                    var sb = new List<string>();
                    var tccName = tccFileInfo != null ? tccFileInfo.ItemName : "";
                    foreach (var line in data)
                    {
                        // Every existing LOCALCHANGEFILE and CHANGEFILE line is dropped. Before
                        // each BEGIN line both entries are re-added pointing at tccName. With no
                        // .tcc file they are simply removed.
                        if (!line.StartsWith("LOCALCHANGEFILE") && !line.StartsWith("CHANGEFILE"))
                        {
                            if (line.StartsWith("BEGIN") && !string.IsNullOrWhiteSpace(tccName))
                            {
                                sb.Add($"LOCALCHANGEFILE={tccName}");
                                sb.Add($"CHANGEFILE={tccName}");
                                // This element joined with newLine separators leaves two blank
                                // lines between CHANGEFILE and BEGIN.
                                sb.Add(newLine);
                            }
                            sb.Add(line);
                        }
                    }

                    // Join adds no trailing newline after the last line.
                    var texted = Encoding.GetEncoding("iso-8859-1").GetBytes(String.Join(newLine, sb));
                    Trace.WriteLine($"---- SyncClient -> CommonDownload, create writer");

                    await internalFolder
                        .AddToExchange(localFolderId, fileItemName, texted)
                        .ConfigureAwait(false);
                    Trace.WriteLine($"---- SyncClient -> CommonDownload, data wrote");
                }
                catch (Exception ex)
                {
                    // Any failure is traced and swallowed, so Download goes on with its next file
                    // and the exchange keeps its previous contents.
                    Trace.WriteLine($"---- SyncClient -> CommonDownload, writeExchange failed with {ex}");
                }
            }
        }
    }
}
