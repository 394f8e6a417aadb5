/*
 * Keeps a folder's list of file entries in step with downloads from the bucket. The two update
 * methods remove the existing entry for an item, matched by name or by code, then add the updated
 * FileInfo. Download starts fetching the remote file into a temp file. While that runs, it stamps
 * the local changer, version and local step on the item. It then copies the data into the folder's
 * exchange directory and records the item in the map keyed by code. IsInsideFolder keeps item
 * names from resolving outside that exchange directory.
 */
using Quanotra.Bucket.ModelClient.Results;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Folder;
using Quanotra.Sync.Client.Cresus.Processors;
using Quanotra.Sync.Storage;
using Quanotra.Utility;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using FileInfo = Quanotra.Mandate.Model.Structure.FileInfo;

namespace Quanotra.Sync.Client.Cresus
{
    public class UploadDownload
    {
        public static List<FileInfo> UpdateFolderFile(List<FileInfo> folderFiles, string itemName, MandateType mandateType, FileInfo file, uint crc32, SyncEngine engine, long code = 0L)
        {
            // Remove mutates the passed list and returns the same instance, so the caller's list
            // also changes.
            folderFiles = Remove(folderFiles, itemName, code);
            file =  file.Update(engine, mandateType, crc32);
            folderFiles.Add(file);            
            return folderFiles;
        }
        public static List<FileInfo> UpdateFolderFileWithChangeSet(List<FileInfo> folderFiles, string itemPath, string itemName, string folderId, string mandateId, MandateType mandateType, FileInfo file, uint crc32, SyncEngine engine, long code = 0L)
        {
            folderFiles = Remove(folderFiles, itemName, code);
            file = file.ChangeSet(itemPath, folderId, mandateId);
            file = file.Update(engine, mandateType, crc32);
            folderFiles.Add(file);
            return folderFiles;
        }    

        private static List<FileInfo> Remove(List<FileInfo> folderFiles, string itemName, long code)
        {
            // Names are compared case-insensitively. A non-zero code replaces the name match, e.g.
            // an entry renamed from "a.cre" to "b.cre" with code 42 is still found through code
            // 42.
            FileInfo foundFile = folderFiles.Where(f => f.ItemName.ToLowerInvariant().Equals(itemName.ToLowerInvariant())).FirstOrDefault();
            // Cresus files are renamed when its data is changed in the DefaultContent - its code stays the same though
            if (code != 0L)
            {
                foundFile = folderFiles.Where(f => f.Code.Equals(code)).FirstOrDefault();
            }
            // When nothing matches, the list is left as it was and the new entry is simply
            // appended by the caller.
            if (foundFile != null)
            {
                folderFiles.Remove(foundFile);
            }
            return folderFiles;
        }

        public static async Task<Dictionary<long, FileInfo>> Download(FileInfo item, string folderPath, SyncEngine engine, Dictionary<long, FileInfo> folderFilesByName, string folderId, string mandateId, MandateType mandateType, CancellationToken ct)
        {
            // GetTempFileName creates an empty file, so every early return must delete it.
            var tempPath = Path.GetTempFileName();

            string exchangePath = InternalFolder.GetOrCreateExchangeId(folderPath, mandateId, folderId);
            string localpath = Path.Combine(exchangePath, item.ItemName);
            // A name with ".." segments or a rooted path would resolve outside the exchange
            // folder; the item is then skipped and the map returned unchanged.
            if (!IsInsideFolder(exchangePath, localpath))
            {
                File.Delete(tempPath);
                return folderFilesByName;
            }

            // The remote key is folderId, a dash, then the item name. The download is awaited only
            // after the metadata updates below, so both overlap.
            Task<DownloadResult> task = engine.BucketAgent.DownloadFile(folderId + "-" + item.ItemName, tempPath, ct);

            var changedItem = item.WithLocalChanger(engine.Host.MachineId);
            // The version is bumped only when recording this machine as changer actually altered
            // the item.
            if (!item.Equals(changedItem))
            {
                item = changedItem.IncrementVersion();
            }
            else
            {
                item = changedItem;
            }
            // A child engine receiving a parent mandate's file advances the local step; any other
            // combination resets it.
            if (engine.Type == MandateType.Child && mandateType == MandateType.Parent)
            {
                item = item.IncrementLocalStep();
            } else
            {
                item = item.ResetLocalStep();
            }            

            await task;
            if (!string.IsNullOrEmpty(tempPath))
            {
                folderFilesByName[item.Code] = item;
                FileAttributes attr = FileAttributes.Normal;
                // Existing attributes are saved and cleared so a read-only target can be
                // overwritten, then restored after the copy.
                if (File.Exists(localpath))
                {
                    attr = File.GetAttributes(localpath);
                    File.SetAttributes(localpath, FileAttributes.Normal);
                }
                TextFile.ExecuteCopyFile(tempPath, localpath, true);
                if (attr != FileAttributes.Normal)
                {
                    File.SetAttributes(localpath, attr);
                }
                TextFile.Delete(tempPath);
            }
            return folderFilesByName;
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            string baseFull = Path.GetFullPath(folder);
            // The trailing separator stops a prefix match on sibling folders, e.g. base "C:\ex"
            // would otherwise accept "C:\exchange\f".
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            // The comparison ignores case and compares ordinally, matching case-insensitive file
            // systems.
            return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
    }
}
