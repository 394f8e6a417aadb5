/*
 * Collects changed .ecf exchange files from one billing folder and records them in the shared
 * state. SyncFolder lists the folder's top-level files and keeps the .ecf ones. For each file that
 * is not locked, it lets a SourceProcessor compare the file against the folder's file list. The
 * updated list is carried forward to the next file, so the checks build on each other. At the end
 * the list is written back through the folder, the local machine entry and the shared info, in
 * that order, and the changed files are returned alongside.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Processors.Model;
using Quanotra.Sync.Client.ExchangeFiles;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using FileSystem = Quanotra.Utility.IO.Platform.Win32.FileSystem;
using FileInfo = Quanotra.Mandate.Model.Structure.FileInfo;

namespace Quanotra.Sync.Client.Cresus.Processors.Facturation
{
    public class CresusFacSyncSourceProcessor : ISyncProcessor
    {
        private readonly SyncEngine engine;

        public CresusFacSyncSourceProcessor(SyncEngine engine)
        {
            this.engine = engine;
        }

        /// <inheritdoc />
        public async Task<IProcessorResponse> SyncFolder(
            SharedInfo shared,
            FolderInfo folder,
            string mandateId,
            MandateType mandateType,
            CancellationToken ct,
            bool force = false)
        {
            // This is a working copy of the folder's file list, so the incoming FolderInfo is not
            // edited while files are processed.
            var folderFiles = new List<FileInfo>(folder.Files);

            var files = new Dictionary<string, string>();
            var allFiles = engine.FileSystem.GetFiles(folder.Path, "*", SearchOption.TopDirectoryOnly);
            var sortedFiles = allFiles.Where(f => Path.GetExtension(f).ToLowerInvariant().Equals(".ecf"));

            foreach (var file in sortedFiles)
            {
                // A locked file is left out of this pass, and its entry in folderFiles stays
                // unchanged.
                if (!ExchangeFileCheck.IsFileLocked(file))
                {
                    var sourceProcessor = new SourceProcessor(folderFiles);
                    var updated = await sourceProcessor.GetUpdatedFileInfos(file, folder, shared, this.engine, mandateId, mandateType, ct);
                    // Taking FolderFiles back after each call lets the next .ecf file see the
                    // changes made for the previous one.
                    folderFiles = sourceProcessor.FolderFiles.ToList();

                    if (updated)
                    {
                        // The key is the folder id and the file name joined by a dash, for example
                        // "f1-abc.ecf". The same file name in another folder therefore gets its
                        // own entry.
                        files[folder.Id + "-" + Path.GetFileName(file)] = file;
                    }
                }
            }

            var sharedLocal = SharedInfoEx.GetLocal(shared, engine.Host.MachineId);
            // The local machine entry is rebuilt from the folder with its merged files, and only
            // then is that entry merged into the shared info.
            folder = FolderInfoEx.Apply(folder, folderFiles);
            sharedLocal = MachineInfoEx.Update(sharedLocal, folder);

            shared = SharedInfoEx.Update(shared, sharedLocal);
            return new SourceResponse(shared, files);

        }
    }
}
