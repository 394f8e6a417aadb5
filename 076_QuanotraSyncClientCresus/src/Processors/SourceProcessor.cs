/*
 * Keeps the list of FileInfo entries for one folder in a ConcurrentBag and refreshes it when a
 * long-named exchange file changes. GetUpdatedFileInfos filters the file: its name must be
 * compatible with the folder, and its date range must overlap some machine's range. It then builds
 * a FileInfo for the file and matches it to an existing entry by Code.
 * UpdateFolderFilesIfDifferent recomputes the list through UploadDownload and replaces the whole
 * bag. It returns true whenever the bag was replaced.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.ExchangeFiles;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using Quanotra.Utility;
using FileInfo = Quanotra.Mandate.Model.Structure.FileInfo;

namespace Quanotra.Sync.Client.Cresus.Processors
{
    public class SourceProcessor
    {
        #region Constructors
        
        /// <summary>
        /// The bag starts with the same FileInfo items; the list itself is not kept.
        /// </summary>
        public SourceProcessor(List<FileInfo> folderFiles)
        {
            FolderFiles = new ConcurrentBag<FileInfo>();
            foreach (var file in folderFiles)
            {
                FolderFiles.Add(file);
            }
        }

        #endregion
        
        #region Public Properties

        public ConcurrentBag<FileInfo> FolderFiles { get; private set; }

        #endregion

        #region Public Methods

        public async Task<bool> GetUpdatedFileInfos(string longFilePath, FolderInfo folder, SharedInfo shared, SyncEngine engine, string mandateId, MandateType mandateType, CancellationToken ct)
        {
            var fileName = Path.GetFileName(longFilePath);
            // A file whose name does not fit the folder's file name returns false without tracing.
            if ( LongShortUtils.IsCompatibleLongName(longFilePath, folder.FileName) )
            {                
                var fileRange = LongShortUtils.ExtractDate(fileName);

                // A file whose date range overlaps no machine range is only traced, and the method
                // returns false.
                if (ExchangeFileCheck.GetRanges(shared.Machines).Any(range => DateRange.Overlap(range, fileRange)))
                {                
                    var ecxInfo = await FileInfoBuilder.Create(longFilePath, engine.Host.MachineId);

                    // An existing entry is matched by Code; null means no entry has this file's
                    // Code.
                    var toRemove = FolderFiles.FirstOrDefault(f => f.Code == ecxInfo.Code);
                    
                    return UpdateFolderFilesIfDifferent(toRemove, ecxInfo, longFilePath, folder.Id, fileName, engine, mandateId, mandateType, ct);
                }
                else
                {
                    Trace.WriteLine($"-> Sync.SourceProcessor(upload files from {folder.Path})");
                    Trace.Execute(() => FolderFiles.ForEachFiles(x => x.DebugDump("  ")));
                }
            }
            return false;
        }        

        #endregion

        #region Private Methods

        private bool UpdateFolderFilesIfDifferent(FileInfo toRemove, FileInfo ecxInfo, string longFilePath, string folderId, string fileName, SyncEngine engine, string mandateId, MandateType mandateType, CancellationToken ct)
        {
            if ( toRemove != null )
            {
                // A change is detected when the CRC or the index differs. The stored entry takes
                // the new index before the change set is computed.
                if ( toRemove.Crc32 != ecxInfo.Crc32 || toRemove.Index != ecxInfo.Index )
                {
                    var fileInfoTouUpload = UploadDownload.UpdateFolderFileWithChangeSet(FolderFiles.ToList(), longFilePath, fileName, folderId, mandateId, mandateType, toRemove.With(index: ecxInfo.Index), ecxInfo.Crc32, engine, ecxInfo.Code);
                    // A fresh bag is assigned rather than the old one being cleared, so code
                    // already holding the previous bag keeps the old contents.
                    FolderFiles = new ConcurrentBag<FileInfo>();
                    foreach (var fileInfo in fileInfoTouUpload)
                    {
                        FolderFiles.Add(fileInfo);
                    }
                    return true;
                }


                return false;
            }
            else
            {
                // With no Code match, any entry with the same ItemName, compared
                // case-insensitively, is dropped first, so the new FileInfo replaces it instead of
                // sitting beside it.
                var fileToRemove = FolderFiles.FirstOrDefault(f => f.ItemName.ToLowerInvariant().Equals(ecxInfo.ItemName.ToLowerInvariant()));
                if (fileToRemove != null)
                {
                    var oldFiles = FolderFiles;
                    FolderFiles = new ConcurrentBag<FileInfo>();
                    foreach (var file in oldFiles)
                    {
                        if (file != fileToRemove)
                        {
                            FolderFiles.Add(file);
                        }
                    }
                }
                
                var fileInfoTouUpload = UploadDownload.UpdateFolderFileWithChangeSet(FolderFiles.ToList(), longFilePath, fileName, folderId, mandateId, mandateType, ecxInfo, ecxInfo.Crc32, engine, ecxInfo.Code);
                FolderFiles = new ConcurrentBag<FileInfo>();
                foreach (var fileInfo in fileInfoTouUpload)
                {
                    FolderFiles.Add(fileInfo);
                }
                // This branch always reports a change, even when no earlier entry existed.
                return true;
            }
            
        }

        #endregion
    }
}
