/*
 * Prepares local accounting exchange files for upload into a synchronised folder and returns an
 * updated shared state plus a map of files to send. Upload looks at each exchange file whose date
 * range overlaps an active Compta or Nmc folder. It matches the file to a folder entry by code and
 * name, then compares the CRC values of the local file, of any downloaded copy and of the stored
 * entry. New or changed files are staged in the tmp area of InternalFolderManager and recorded
 * under the key folder id, dash, file name. Entries in Invoice state also get a copy in the cmt
 * area, and ComputeUpdateFile builds each changed entry, using EntryComparer against that cmt copy
 * when one exists.
 */
using Quanotra.Synchro.InternalFolder;
using Quanotra.Synchro.Model;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;
using Obretec.Synchro.Model;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using FileInfo = Obretec.Synchro.Model.FileInfo;

namespace Quanotra.Synchro.Processors.Common
{
    public static class CommonUpload
    {
        /// <summary>
        /// Throws ArgumentNullException for a null map, shared state, comparer or folder, while
        /// downloadData must be non-null once any existing entry matches. Keys of
        /// compatiblesLongFilesInformations are local file paths, and values carry the code, index
        /// and date range. The returned map goes from folder id plus dash plus file name to the
        /// local path to send.
        /// </summary>
        public async static Task<(SharedInfo shared, IDictionary<string, string> uploadData)> Upload
        (
            IFileSystem fileSystem,
            FolderInfo folder,
            SharedInfo shared,
            IDictionary<string, EcxInfo> compatiblesLongFilesInformations,
            EntryComparer entryComparer,
            IDictionary<string, string> downloadData,
            Guid machineId,
            string pathId
        )
        {
            if (compatiblesLongFilesInformations is null) throw new ArgumentNullException(nameof(compatiblesLongFilesInformations));
            if (shared is null) throw new ArgumentNullException(nameof(shared));
            if (entryComparer is null) throw new ArgumentNullException(nameof(entryComparer));
            if (folder is null) throw new ArgumentNullException(nameof(folder));

            // Archived folders are ignored, and folders of other processor types never make an
            // exchange file eligible.
            var comptaFolders = shared.Folders.Where(f => f.ProcessorType == ProcessorType.Compta || f.ProcessorType == ProcessorType.Nmc).Where(f => !f.Archived);
            // With no eligible folder, the shared state is returned unchanged together with an
            // empty map, and no file is read.
            if (!comptaFolders.Any()) return (shared, new Dictionary<string, string>());

            var filesForFolder = new List<FileInfo>();

            Dictionary<string, string> fileToUpload = new Dictionary<string, string>();

            foreach (var exchange in compatiblesLongFilesInformations)
            {
                // A file counts when its range overlaps at least one eligible folder; which folder
                // matched is not kept, and all work below targets the passed folder.
                if (comptaFolders.Any(c => DateRange.Overlap(c.DateRange, exchange.Value.Range)))
                {
                    var exchangeFilename = Path.GetFileName(exchange.Key);
                    // Matching needs the same code and the same file name ignoring case, e.g.
                    // "Data.CRE" matches an entry named "data.cre" only if the codes are equal;
                    // the first match wins.
                    var fileInFolder = folder.Files.Where(f => f.Code == exchange.Value.Code && string.Equals(f.ItemName, exchangeFilename, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    var addEntries = new List<EccInfo>();
                    var removeEntries = new List<EccInfo>();
                    var status = FileStatus.Clone;

                    // The local file is opened with FileShare.ReadWrite so it can be read while
                    // another process still holds it open for writing.
                    uint crc32 = 0;
                    using (var stream = new FileStream(exchange.Key, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        crc32 = await Crc32.ComputeChecksum(stream).ConfigureAwait(false);

                    var internalFolder = new InternalFolderManager(folder.Path, fileSystem);

                    // A file unknown to the folder is always staged for upload as a new entry in
                    // Clone state, with empty entry lists and this machine's id.
                    if (fileInFolder == null)
                    {
                        var fileForFolder = new FileInfo
                        (
                            exchangeFilename,
                            crc32,
                            machineId,
                            0,
                            addEntries,
                            removeEntries,
                            exchange.Value.Code,
                            exchange.Value.Index,
                            status
                        );
                        filesForFolder.Add(fileForFolder);
                        // Upload keys join folder id and file name, e.g. folder id "F1" and
                        // "a.cre" give "F1-a.cre"; the same key format is searched in
                        // downloadData.
                        fileToUpload[folder.Id + "-" + exchangeFilename] = exchange.Key;
                        await internalFolder.AddToTmp(folder.Id, exchangeFilename, exchange.Key).ConfigureAwait(false);
                    }
                    else
                    {
                        // The download map is searched ignoring case, so "f1-A.cre" also matches;
                        // null means nothing was downloaded for this file.
                        var downloadedFilePath = downloadData.Where(d => string.Equals(d.Key, folder.Id + "-" + exchangeFilename, StringComparison.OrdinalIgnoreCase)).Select(d => d.Value).FirstOrDefault();
                        uint crc32download = 0;
                        if (downloadedFilePath != null)
                        {
                            using (var stream = new FileStream(downloadedFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                crc32download = await Crc32.ComputeChecksum(stream).ConfigureAwait(false);
                        }

                        // When the stored entry is in Invoice state, the cmt copy is refreshed
                        // before any comparison, from the downloaded file if there is one, else
                        // from the earlier tmp copy if it exists on disk.
                        var comptabilised = fileInFolder.FileState == FileStatus.Invoice;
                        if (comptabilised)
                        {
                            var oldFilePath = internalFolder.GetFromTmp(folder.Id, exchangeFilename);
                            if (downloadedFilePath != null)
                            {
                                await internalFolder.AddToCmt(folder.Id, exchangeFilename, downloadedFilePath).ConfigureAwait(false);
                            }
                            else if (File.Exists(oldFilePath))
                            {
                                await internalFolder.AddToCmt(folder.Id, exchangeFilename, oldFilePath).ConfigureAwait(false);
                            }
                        }

                        if (downloadedFilePath != null)
                        {
                            // A downloaded copy that differs from the local file leads to a
                            // rebuilt entry and a new upload; the status passed in is still Clone
                            // here, so without a cmt copy the rebuilt entry is Clone and
                            // comptabilised becomes false.
                            if (crc32download != crc32)
                            {
                                var index = exchange.Value.Index;
                                (comptabilised, var updatedFile) = await ComputeUpdateFile(internalFolder, folder, exchangeFilename, fileInFolder, entryComparer, exchange.Key, status, addEntries, removeEntries, crc32, index, machineId).ConfigureAwait(false);
                                filesForFolder.Add(updatedFile);

                                fileToUpload[folder.Id + "-" + exchangeFilename] = exchange.Key;

                                await internalFolder.AddToTmp(folder.Id, exchangeFilename, exchange.Key).ConfigureAwait(false);
                            }
                        }
                        else
                        {
                            // Without a download, the stored entry's state and entry lists are the
                            // starting point, so ComputeUpdateFile keeps them when no cmt copy
                            // exists.
                            status = fileInFolder.FileState;
                            addEntries = fileInFolder.AddEntries.ToList();
                            removeEntries = fileInFolder.RemoveEntries.ToList();

                            var unchangedFile = fileInFolder;

                            // Here the local CRC is compared with the CRC stored in the folder
                            // entry rather than with a downloaded file.
                            if (fileInFolder.Crc32 != crc32)
                            {
                                var index = exchange.Value.Index;
                                (comptabilised, var updatedFile) = await ComputeUpdateFile(internalFolder, folder, exchangeFilename, fileInFolder, entryComparer, exchange.Key, status, addEntries, removeEntries, crc32, index, machineId).ConfigureAwait(false);
                                filesForFolder.Add(updatedFile);

                                fileToUpload[folder.Id + "-" + exchangeFilename] = exchange.Key;

                                await internalFolder.AddToTmp(folder.Id, exchangeFilename, exchange.Key).ConfigureAwait(false);
                            }
                            else
                            {
                                // An unchanged local file keeps its stored entry as is, including
                                // its version.
                                filesForFolder.Add(unchangedFile);
                            }
                        }

                        try
                        {
                            // comptabilised now reflects ComputeUpdateFile when it ran, else the
                            // stored Invoice check, and the cmt copy is refreshed again so that it
                            // follows the file just staged.
                            if (comptabilised)
                            {
                                var newFilepath = internalFolder.GetFromTmp(folder.Id, exchangeFilename);
                                if (downloadedFilePath != null)
                                {
                                    await internalFolder.AddToCmt(folder.Id, exchangeFilename, downloadedFilePath).ConfigureAwait(false);
                                    // continue moves on to the next exchange file, so with a
                                    // download present the tmp copy is never used as the cmt
                                    // source.
                                    continue;
                                }
                                if (File.Exists(newFilepath))
                                    await internalFolder.AddToCmt(folder.Id, exchangeFilename, newFilepath).ConfigureAwait(false);
                            }
                        }
                        catch
                        {
                            // utile si les deux version sont identiques, on ne veut pas empêcher de passer à la suite
                        }
                    }
                }
            }

            // The folder is rebuilt with pathId as its id and the collected entries passed to
            // UpdateFiles, then merged into the shared state; this runs once after the loop, so
            // all eligible files land in one update.
            folder = folder.
                        With(files: null, password: null, exePath: null, path: null, id: pathId, dateRange: default).
                        UpdateFiles(filesForFolder);
            return (shared.UpdateFolders(folder), fileToUpload);
        }

        /// <summary>
        /// Builds the new entry for a changed file. When a cmt copy exists, EntryComparer decides
        /// the state and entry lists from it and the given file; otherwise the passed state and
        /// lists are kept. The result carries the new CRC and index, names machineId as local
        /// changer and has its version raised; the bool is true only when the final state is
        /// Invoice.
        /// </summary>
        private async static Task<(bool comptabilised, FileInfo updatedFile)> ComputeUpdateFile
        (
            InternalFolderManager internalFolder,
            FolderInfo folder,
            string exchangeFilename,
            FileInfo fileInFolder,
            EntryComparer entryComparer,
            string pathToCompareWith,
            FileStatus status,
            IEnumerable<EccInfo> addEntries,
            IEnumerable<EccInfo> removeEntries,
            uint crc32,
            int index,
            Guid machineId
        )
        {
            var pastFile = internalFolder.GetFromCmt(folder.Id, exchangeFilename);

            if (File.Exists(pastFile))
            {
                var changeSet = await entryComparer.Compare(pastFile, pathToCompareWith).ConfigureAwait(false);

                status = changeSet.Status;
                addEntries = changeSet.AddEntries;
                removeEntries = changeSet.RemoveEntries;
            }

            var comptabilised = status == FileStatus.Invoice;

            var updatedFile = fileInFolder
                .With(
                    addEntries: addEntries,
                    removeEntries: removeEntries,
                    crc32: crc32,
                    fileState: status,
                    index: index
                )
                .WithLocalChanger(machineId)
                .IncrementVersion();

            return (comptabilised, updatedFile);
        }
    }
}
