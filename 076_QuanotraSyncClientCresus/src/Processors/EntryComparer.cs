/*
 * Works out which account entries were added or removed in a Cresus file since the last sync, and
 * merges them into the pending add and remove lists already held on a FileInfo.
 * ComputeChangeSetBasedOnLocalCopy is the entry point. It keeps a ".tmp" snapshot of the file in
 * an internal folder. The first time it sees a file, or when the FileInfo is still in Initialize
 * state, it only takes the snapshot. Otherwise it compares the current file with the snapshot
 * through ComputeChangeSet and Compare, then overwrites the snapshot. The snapshot must be
 * replaced only after the comparison, or the next comparison would find nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile;
using Quanotra.Sync.Storage;
using Quanotra.Utility;
using FileInfo = Quanotra.Mandate.Model.Structure.FileInfo;

namespace Quanotra.Sync.Client.Cresus.Processors
{
    public static class EntryComparer
    {
        public static ChangeSet ComputeChangeSet(string newFilePath, string oldFilePath, FileInfo item)
        {
            // Both files are read with the version one past the FileInfo's current version,
            // matching the version that Update assigns. The merge below lets opposite changes
            // cancel out. Example: item adds {A} and removes {B}, while diff adds {B} and removes
            // {A}. Then addEntries = {A} minus {A} = {}, union {B} = {B}, minus {B} = {}.
            // removeEntries = {B} minus {B} = {}, plus {A} = {A}, minus {A} = {}. Matching uses
            // EccInfo's own equality, and Except also removes duplicates.
            var diff = Compare(newFilePath, oldFilePath, item.Version + 1);
            var addEntries = item.AddEntries
                                 .Except(diff.RemoveEntries)
                                 .Union(diff.AddEntries)
                                 .Except(item.RemoveEntries)
                                 .ToList();
            var removeEntries = item.RemoveEntries
                                    .Except(diff.AddEntries)
                                    .Concat(diff.RemoveEntries)
                                    .Except(item.AddEntries)
                                    .ToList();
            Trace.WriteLine($"FileInfo before update:");
            Trace.Execute(() => Dump("  + ", item.AddEntries));
            Trace.Execute(() => Dump("  - ", item.RemoveEntries));
            Trace.WriteLine("Incremental changes:");
            Trace.Execute(() => Dump("  + ", diff.AddEntries));
            Trace.Execute(() => Dump("  - ", diff.RemoveEntries));
            Trace.WriteLine("FileInfo after update:");
            Trace.Execute(() => Dump("  + ", addEntries));
            Trace.Execute(() => Dump("  - ", removeEntries));
            // The status here is always Initialize; ComputeChangeSetBasedOnLocalCopy sets the real
            // status.
            return new ChangeSet(addEntries, removeEntries, FileStatus.Initialize);
        }

        public static ChangeSet ComputeChangeSetBasedOnLocalCopy(string filePath, string cresusId, string mandateId, FileInfo fileInfo)
        {
            Trace.WriteLine($"ComputeChangeSetBasedOnLocalCopy: path={filePath}");
            var tmpPath = GetTmpPath(filePath, cresusId, mandateId);
            // With no snapshot yet, or a file still initializing, there is nothing to compare
            // against, so no entry lists are returned.
            if (!System.IO.File.Exists(tmpPath) || fileInfo.FileState.Equals(FileStatus.Initialize) )
            {
                TextFile.ExecuteCopyFile(filePath, tmpPath, true);
                // Emptiness is judged on the current file, which has just been copied into the
                // snapshot.
                if (IsEmpty(filePath, fileInfo.Version + 1))
                {
                    return new ChangeSet(null, null, FileStatus.Empty);
                }
                else
                {
                    return new ChangeSet(null, null, FileStatus.Initialize);
                }
            }

            Trace.WriteLine($"ComputeChangeSetBasedOnLocalCopy: computing change set");
            var changeSet = ComputeChangeSet(filePath, tmpPath, fileInfo);
            // Both lists are sorted by entry date, so callers receive changes in date order.
            var removes = changeSet.RemoveEntries.OrderBy(x => x.DateTime).ToList();
            var adds = changeSet.AddEntries.OrderBy(x => x.DateTime).ToList();

            // Here Empty means "no pending changes", not an empty file.
            var status = FileStatus.Empty;
                                
            if (adds.Count!=0 || removes.Count!=0)
            {
                Trace.WriteLine($"{nameof(ComputeChangeSetBasedOnLocalCopy)}: pending => +{adds.Count}/-{removes.Count}");
                status = FileStatus.Pending;
            }

            // The snapshot is refreshed only after the comparison above has read it.
            TextFile.ExecuteCopyFile(filePath, tmpPath, true);
            return new ChangeSet(adds, removes, status);
        }

        /// <summary>
        /// Matches entries by Serie. If a Serie exists in both files with a different DateTime, it
        /// counts as removing the old entry and adding the new one. If the DateTime is the same,
        /// the entry is treated as unchanged, even when other fields such as LineCount differ.
        /// </summary>
        private static ChangeSet Compare(string newFilePath, string oldFilePath, int version)
        {
            var dates = new List<DateTime>();
            var newItems = AccountEntryReader.Read(newFilePath, version, out dates);
            var oldItems = AccountEntryReader.Read(oldFilePath, version, out dates);

            var removeEntries = new List<EccInfo>();
            var addEntries = new List<EccInfo>();

            foreach (var newItem in newItems.Values)
            {
                if (oldItems.ContainsKey(newItem.Serie))
                {
                    var oldEntry = oldItems[newItem.Serie];
                    if (oldEntry.DateTime != newItem.DateTime)
                    {
                        addEntries.Add(newItem);
                        removeEntries.Add(oldItems[newItem.Serie]);
                    }
                }
                else
                {
                    addEntries.Add(newItem);
                }
            }

            // The second pass finds series present only in the old file; these are removals.
            foreach (var oldItem in oldItems.Values)
            {
                if (!newItems.ContainsKey(oldItem.Serie))
                {
                    removeEntries.Add(oldItem);
                }
            }
            return new ChangeSet(addEntries, removeEntries, FileStatus.Initialize);
        }
        

        /// <summary>
        /// A file counts as empty when the reader returns no entries for the given version.
        /// </summary>
        private static bool IsEmpty(string filePath, int version)
        {
            var dates = new List<DateTime>();
            var items = AccountEntryReader.Read(filePath, version, out dates);
            if (items.Count>0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Example: a file ".../Books.cre" maps to "Books.cre.tmp" inside the internal tmp folder
        /// that GetOrCreateTmpId resolves from the file's directory, the mandate id and the Cresus
        /// id.
        /// </summary>
        private static string GetTmpPath(string filePath, string cresusId, string mandateId)
        {
            var tmpPath = InternalFolder.GetOrCreateTmpId(System.IO.Path.GetDirectoryName(filePath), mandateId, cresusId);
            var tmpFileName = System.IO.Path.GetFileName(filePath) + ".tmp";
            return System.IO.Path.Combine(tmpPath, tmpFileName);
        }

        private static void Dump(string prefix, IEnumerable<EccInfo> infos)
        {
            foreach (var eccInfo in infos)
            {
                // Each line shows the prefix, the Serie, the line count and the date, for tracing
                // before and after states.
                Trace.WriteLine($"{prefix}:S{eccInfo.Serie} ({eccInfo.LineCount}) on {eccInfo.DateTime}");
            }
        }
    }
}
