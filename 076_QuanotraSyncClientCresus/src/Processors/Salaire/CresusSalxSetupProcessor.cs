using System.Threading;
using System.Threading.Tasks;
using System.IO;

using Quanotra.Sync.Client.Cresus.Extractor;
using Quanotra.Sync.Client.Cresus.Processors.Model;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;

namespace Quanotra.Sync.Client.Cresus.Processors.Salaire
{
    /// <summary>
    /// Setup processor for payroll files: registers a .salx file as an empty folder that is filled
    /// later on commit.
    /// </summary>
    public class CresusSalxSetupProcessor : ISetupProcessor
    {
        private readonly SyncEngine engine;
        private readonly ProcessorType type;

        public CresusSalxSetupProcessor(SyncEngine engine, ProcessorType processorType)
        {
            this.engine = engine;
            this.type = processorType;
        }

        public async Task<SharedInfo> AttachFile(SharedInfo shared, string filePath, bool fromCre, bool force, CancellationToken ct)
        {
            //Make sure the path is inside the mandate and is visible with the current domain rights
            if (!force && !fromCre)
            {
                // The mandate and rights check is skipped when forced or when the call originates
                // from a cre file.
                SetupProcessor.CheckCanAttach(filePath, engine.FileSystem);
            }

            // Read input
            CresusExtractor input = await CresusExtractor.Create(filePath, false).ConfigureAwait(false);
            string sid = input.SoftwareId;
            DateRange range = DateRange.GenerateDate(input.Year);

            // The extension and existence tests use the on-disk casing of the path; any other file
            // type leaves the shared state unchanged.
            string fileCase = SetupProcessor.GetFileCase(filePath, engine.FileSystem);

            // If Salaires, select our file
            if (Path.GetExtension(fileCase).ToLowerInvariant().Equals(".salx") && File.Exists(fileCase))
            {
                //add empty folder (no content on setup) that will be updated on commit
                return SetupProcessor.AddEmptyFolder(shared, filePath, type, range, sid, engine.Host.MachineId);
            }

            // Any other case, ignore
            return shared;
        }
    }
}
