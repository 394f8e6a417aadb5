/*
 * Scans a Salx folder's top-level .ecs exchange files and folds any changes into the shared state.
 * Each unlocked .ecs file goes through a fresh SourceProcessor seeded with the folder's running
 * file list, so updates found for one file are seen when the next file is checked. Changed files
 * are collected by key. The final file list is then applied to the folder, the folder to the local
 * machine, and the machine to the shared state, which is returned with the changed files in a
 * SourceResponse.
 */
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;

using Quanotra.Sync.Client.ExchangeFiles;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Quanotra.Sync.Client.Cresus.Processors.Model;

using static Quanotra.Utility.Trace;

using FileInfo = Quanotra.Mandate.Model.Structure.FileInfo;

namespace Quanotra.Sync.Client.Cresus.Processors.Salaire
{
    public class CresusSalxSyncSourceProcessor : ISyncProcessor
    {
        private readonly SyncEngine engine;

        public CresusSalxSyncSourceProcessor(SyncEngine engine)
        {
            this.engine = engine;
        }

        public async Task<IProcessorResponse> SyncFolder(SharedInfo shared, FolderInfo folder, string mandateId, MandateType mandateType, CancellationToken ct, bool force = false)
        {
            IEnumerable<string> files = engine.FileSystem.GetFiles(folder.Path, "*", SearchOption.TopDirectoryOnly);
            List<FileInfo> folderFiles = new List<FileInfo>(folder.Files);

            Dictionary<string, string> result = new Dictionary<string, string>();
            // The extension match ignores case, so both "A.ECS" and "a.ecs" are picked up; no
            // other file in the folder is examined here.
            var ecsFiles = files.Where(f => Path.GetExtension(f).ToLowerInvariant().Equals(".ecs"));
            foreach (var file in ecsFiles)
            {
                if (ExchangeFileCheck.IsFileLocked(file))
                {
                    continue;
                }
                SourceProcessor sourceProcessor = new SourceProcessor(folderFiles);
                bool HasChanged = await sourceProcessor.GetUpdatedFileInfos(file, folder, shared, engine, mandateId, mandateType, ct);
                folderFiles = sourceProcessor.FolderFiles.ToList();
                if (HasChanged)
                {
                    WriteLine("-> SalxSource (" + file + " has changed)");
                    // The key joins the folder id and the file name, e.g. folder "f1" and
                    // "Pay.ecs" give "f1-Pay.ecs".
                    result[folder.Id + "-" + Path.GetFileName(file)] = file;
                }
            }

            //Update shared and machine by applying files
            MachineInfo tmpMachine = shared.GetLocal(engine.Host.MachineId);
            folder = folder.Apply(folderFiles);
            tmpMachine = tmpMachine.Update(folder);
            shared = shared.Update(tmpMachine);
            return new SourceResponse(shared, result);
        }
    }
}
