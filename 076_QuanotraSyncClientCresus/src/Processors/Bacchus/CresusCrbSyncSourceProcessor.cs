/*
 * Collects the .ecb exchange files in a crb folder into that folder's file list and reports which
 * ones are new. Only the top level of the folder is listed. Locked files are skipped, and each
 * remaining file goes through a SourceProcessor seeded with the list built so far. The final list
 * replaces the folder's files, and the change is propagated into the local machine and then into
 * shared.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.ExchangeFiles;
using Quanotra.Sync.Client.Cresus.Processors.Model;

namespace Quanotra.Sync.Client.Cresus.Processors.Bacchus
{
    public class CresusCrbSyncSourceProcessor : ISyncProcessor
    {
        #region Constructor

        private readonly SyncEngine engine;

        public CresusCrbSyncSourceProcessor(SyncEngine engine)
        {
            this.engine = engine;
        }

        #endregion Constructor

        /// <inheritdoc />
        public async Task<IProcessorResponse> SyncFolder(SharedInfo shared, FolderInfo folder, string mandateId, MandateType mandateType, CancellationToken ct, bool force = false)
        {
            var files = this.engine.FileSystem.GetFiles(folder.Path, "*", SearchOption.TopDirectoryOnly);
            var folderFiles = new List<Quanotra.Mandate.Model.Structure.FileInfo>(folder.Files);
            var copiedFiles = new Dictionary<string, string>();
            // The extension is lower-cased first, so DATA.ECB matches as well as data.ecb.
            var exchangeFiles = files.Where(f => Path.GetExtension(f).ToLowerInvariant().Equals(".ecb"));

            // We check and create new FileInfo if needed
            foreach (var file in exchangeFiles)
            {
                // A locked file is left out of this run entirely, neither listed nor marked as
                // copied.
                if (ExchangeFileCheck.IsFileLocked(file))
                {
                    continue;
                }

                await CreateFileInfo(file);
            }

            // folderFiles is captured and replaced after each file, so the next SourceProcessor
            // starts from the accumulated list.
            async Task CreateFileInfo(string file)
            {
                var sourceProcessor = new SourceProcessor(folderFiles);
                var isNewFile = await sourceProcessor.GetUpdatedFileInfos(file, folder, shared, engine, mandateId, mandateType, ct);
                folderFiles = sourceProcessor.FolderFiles.ToList();

                if (isNewFile)
                {
                    // The key is the folder id, a dash and the file name, e.g. id abc and
                    // C:\x\data.ecb give abc-data.ecb. This is the same form the compta target
                    // processor uses when downloading.
                    copiedFiles[folder.Id + "-" + Path.GetFileName(file)] = file;
                }
            }

            // We refresh the machine info to get the new file
            var machine = shared.GetLocal(this.engine.Host.MachineId);

            // Each step returns a new value that is reassigned, so the folder, the machine and
            // shared must be updated in this order.
            folder = folder.Apply(folderFiles);
            machine = machine.Update(folder);
            shared = shared.Update(machine);

            return new SourceResponse(shared, copiedFiles);
        }
    }
}
