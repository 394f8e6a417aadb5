/*
 * Registers a billing (.fac) file as a new shared folder. AttachFile first checks that the file
 * may be attached, then reads its software id through CresusExtractor. It resolves the path's
 * on-disk casing and adds an empty folder for this machine only when that path exists and ends in
 * .fac. In every other case the shared state is returned unchanged.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Extractor;
using Quanotra.Sync.Client.Cresus.Processors.Model;

namespace Quanotra.Sync.Client.Cresus.Processors.Facturation
{
    public class CresusFacSetupProcessor : ISetupProcessor
    {
        private readonly SyncEngine engine;
        private readonly ProcessorType type;

        public CresusFacSetupProcessor(SyncEngine engine, ProcessorType processorType)
        {
            this.engine = engine;
            this.type = processorType;
        }

        /// <inheritdoc />
        public async Task<SharedInfo> AttachFile(SharedInfo shared, string filePath, bool fromCre, bool force, CancellationToken ct)
        {
            // The attach check is skipped when the call comes from the .cre side or is forced, so
            // either flag lets an already-linked file be attached again.
            if (!fromCre && !force)
            {
                SetupProcessor.CheckCanAttach(filePath, engine.FileSystem);
            }
            var extractor = await CresusExtractor.Create(filePath);
            string softwareId = extractor.SoftwareId;
            // GetFileCase gives the path in the form the file system reports, and that form is
            // what gets stored in the folder entry.
            var facturation = SetupProcessor.GetFileCase(filePath, engine.FileSystem);
            if (File.Exists(facturation)
                && Path.GetExtension(facturation).ToLowerInvariant().Equals(".fac"))
            {
                // The new folder gets a default date range; its period is not read from the file
                // here.
                return SetupProcessor.AddEmptyFolder(shared, facturation, type, default, softwareId, engine.Host.MachineId);
            }

            return shared;
        }
    }
}
