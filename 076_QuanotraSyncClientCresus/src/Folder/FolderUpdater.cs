/*
 * Helpers for moving a synced folder onto a new file. ReadDateRange derives a period from a file
 * according to its extension. UpdateFiles renames every file entry of the folder after the new
 * file's name. Downloaded copies go into the directory only for names not already there. The
 * download of all prefixed files starts once and is awaited only when a missing file needs it.
 */
using Quanotra.Bucket.HttpClient;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Extractor;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using Quanotra.Sync.Client.Exception;
using Quanotra.Utility;
using Quanotra.Utility.IO.Model.FileSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FileInfo = Quanotra.Mandate.Model.Structure.FileInfo;

namespace Quanotra.Sync.Client.Cresus.Folder
{
    public class FolderUpdater
    {
        public static async Task<DateRange> ReadDateRange(string path)
        {
            var ext = System.IO.Path.GetExtension(path).ToLowerInvariant();
            switch (ext)
            {
                case ".cre":
                case ".nmc":
                    // Accounting files keep their setup in the file of the same name with a .crp
                    // extension.
                    ComptaFileReader.ExtractSetupInformation(System.IO.Path.ChangeExtension(path, ".crp"), out DateRange dateRange, out string fileName);
                    return dateRange;

                case ".salx":
                    var extractor = await CresusExtractor.Create(path);
                    int currentYear = extractor.Year;
                    // The range covers the whole extractor year, for example 2023 gives 1 January
                    // to 31 December 2023.
                    var start = new Date(currentYear, 1, 1);
                    var end = new Date(currentYear, 12, 31);
                    return new DateRange(start, end);

                default:
                    // Other extensions return the default DateRange.
                    return default;
            }
        }

        public static async Task<IEnumerable<FileInfo>> UpdateFiles(FolderInfo folderToUpdate, string directoryPath, string path, string mandateId, bool force, IFileSystem fileSystem, SyncEngine engine, CancellationToken ct)
        {
            string newFolderName = Path.GetFileNameWithoutExtension(path);
            List<FileInfo> newFiles = new List<FileInfo>();

            bool toLower;
            IEnumerable<string> fileNamesNewFolder = GetFileNameInReplacedFolder(folderToUpdate, directoryPath, fileSystem, out toLower);
            // Names on disk are lowercased so the presence check below ignores case.
            fileNamesNewFolder = fileNamesNewFolder.Select(f => f.ToLowerInvariant()).ToList();
            // Started before the loop so the download runs while entries are renamed.
            var downloadedFileTask = engine.BucketAgent.DownloadMultipleFiles(ct, Common.PrivateKeys.Prefix, 0L, -1L, -1L);
            foreach (var file in folderToUpdate.Files)
            {
                // Example: with FileName "old" and path ".../New.cre", item "Old_1.ecs" becomes
                // "New_1.ecs"; when toLower is set it ends as "new_1.ecs".
                string newItemName = file.ItemName.ToLowerInvariant().Replace(folderToUpdate.FileName.ToLowerInvariant(), newFolderName);
                if (toLower)
                {
                    newItemName = newItemName.ToLowerInvariant();
                }
                // Each renamed entry gets version 0, whether or not a copy is written.
                var newFile = file.With(version: 0, itemName: newItemName);
                newFiles.Add(newFile);

                if (!fileNamesNewFolder.Contains(newItemName.ToLowerInvariant()))
                {
                    // Downloads are keyed by folder id and the original, unrenamed item name;
                    // awaiting the same task again returns the same result.
                    var downloadedPath = (await downloadedFileTask).Files
                        .Where(d => d.Key.itemName.Equals($"{folderToUpdate.Id}-{file.ItemName}"))
                        .Select(i => i.Value)
                        .FirstOrDefault();
                    if (!(downloadedPath is null))
                    {
                        var finalPath = System.IO.Path.Combine(directoryPath, newItemName);
                        // The copy is skipped when the combined path resolves outside
                        // directoryPath.
                        if (IsInsideDirectory(directoryPath, finalPath))
                        {
                            TextFile.ExecuteCopyFile(downloadedPath, finalPath, true);
                        }
                    }
                }
            }
            return newFiles;
        }


        private static bool IsInsideDirectory(string directoryPath, string filePath)
        {
            // The trailing separator stops "C:\data" from matching "C:\data2\x". The comparison
            // ignores case.
            string basePath = Path.GetFullPath(directoryPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        private static IEnumerable<string> GetFileNameInReplacedFolder(FolderInfo folderToUpdate, string directoryPath, IFileSystem fileSystem, out bool toLower)
        {
            string searchPattern = "*.ecs";
            // Processor types not listed below use *.ecs with lowercase names. Cre and Mch use
            // *.crp and keep the case produced by the rename.
            toLower = true;
            switch (folderToUpdate.ProcessorType)
            {
                case ProcessorType.Mch:
                case ProcessorType.Cre:
                    searchPattern = "*.crp";
                    toLower = false;
                    break;

                case ProcessorType.Fac:
                    searchPattern = "*.ecf";
                    break;

                case ProcessorType.Crb:
                    searchPattern = "*.ecb";
                    break;
            }
            // Top-level .tcc files count as already present alongside the type-specific ones.
            var ticketsToImport = fileSystem.GetFiles(directoryPath, "*.tcc", SearchOption.TopDirectoryOnly);
            var filesToUpdate = fileSystem.GetFiles(directoryPath, searchPattern, SearchOption.TopDirectoryOnly);
            List<string> alreadyDownloadedFiles = new List<string>();
            foreach (var file in filesToUpdate)
            {
                string name = Path.GetFileName(file);
                alreadyDownloadedFiles.Add(name);
            }

            foreach (var ticket in ticketsToImport)
            {
                string name = Path.GetFileName(ticket);
                alreadyDownloadedFiles.Add(name);
            }
            return alreadyDownloadedFiles;
        }

        private static NGettext.ICatalog Catalog => Alririo.Localization.CatalogRepository.Default.GetCatalog<FolderUpdater>(Common.SyncConfiguration.Current.Culture);
    }
}
