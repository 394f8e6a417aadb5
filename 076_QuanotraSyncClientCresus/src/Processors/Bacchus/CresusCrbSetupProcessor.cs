/*
 * Attaches a Bacchus .crb file to a mandate as an empty folder on this host's machine. The attach
 * check is skipped when the call comes from a cre attach or is forced. A mandate that already has
 * any Crb folder is rejected. The path is resolved to its on-disk case, and a folder is added only
 * if that path exists and ends in .crb, compared case-insensitively.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Extractor;
using Quanotra.Sync.Client.Cresus.Processors.Model;
using Quanotra.Sync.Client.Exception;
using Quanotra.Sync.Common;
using NGettext;
using Alririo.Localization;

namespace Quanotra.Sync.Client.Cresus.Processors.Bacchus
{
    public class CresusCrbSetupProcessor : ISetupProcessor
    {
        private readonly SyncEngine engine;
        private readonly ProcessorType type;

        #region Constructor
        public CresusCrbSetupProcessor(SyncEngine engine, ProcessorType processorType)
        {
            this.engine = engine;
            this.type = processorType;
        }
        #endregion Constructor

        /// <inheritdoc />
        public async Task<SharedInfo> AttachFile(SharedInfo shared, string filePath, bool fromCre, bool force, CancellationToken ct)
        {
            // We first need to check if the file can be attach as a cre file
            if (!fromCre && !force)
            {
                // Performed only when the call is neither from a cre attach nor forced.
                SetupProcessor.CheckCanAttach(filePath, this.engine.FileSystem);
            }

            // We need to see if a crb is already attached to the mandate
            if (shared.Folders.Where(f => f.ProcessorType == ProcessorType.Crb).Any())
            {
                // Only one Crb folder is allowed per mandate, whatever its path.
                throw new SyncException(Catalog.GetString("File bacchus already present in mandate"), ErrorCode.InvalidFileForSetup);
            }

            // The software id is read before the extension check, so a file that cannot be read
            // fails here even if it is not a .crb.
            var fileId = (await CresusExtractor.Create(filePath, false)).SoftwareId;
            var caseFilePath = SetupProcessor.GetFileCase(filePath, this.engine.FileSystem);

            // A missing file or any other extension leaves shared unchanged instead of throwing.
            if (File.Exists(caseFilePath) && Path.GetExtension(caseFilePath).ToLowerInvariant().Equals(".crb"))
            {
                // No period is read for a crb, so the folder gets default(DateRange) and is placed
                // on this host's machine id.
                return SetupProcessor.AddEmptyFolder(shared, caseFilePath, this.type, default(DateRange), fileId, this.engine.Host.MachineId);
            }

            return shared;
        }

        private static ICatalog Catalog
        {
            get
            {
                return CatalogRepository.Default.GetCatalog<CresusCrbSetupProcessor>(SyncConfiguration.Current.Culture);
            }
        }
    }
}
