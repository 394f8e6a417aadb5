/*
 * Rewrites the exchange file for a billing folder. It collects .crp link information from every
 * machine in the shared info, together with a unique value and a timestamp. These go to an
 * EcxManager of type Fac, with no .ecf, .ecs or .ecb dictionaries and with the folder's own date
 * range. EcxFile then does the writing.
 */
using System.IO;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Processors.Model;
using Quanotra.Sync.Client.ExchangeFiles;
using Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile;
using Quanotra.Utility;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Sync.Client.Cresus.Processors.Facturation
{
    public class CresusFacSyncUpdateProcessor : IUpdateProcessor
    {
        public void UpdateFile(SharedInfo shared, FolderInfo facFolder, string mandateId, IFileSystem fileSystem)
        {
            // uniqueValue and dateTime come out of the same call as crpInfos and are handed
            // straight to the manager.
            var crpInfos = UpdateProcessor.GetCrpInfos(shared.Machines, facFolder, mandateId, fileSystem, out var uniqueValue, out var dateTime);
            var ecxManager = new EcxManager(
                Mandate.Model.ProcessorType.Fac,
                facFolder.FileName,
                facFolder.Path,
                null,
                null,
                null,
                crpInfos,
                facFolder.DateRange,
                uniqueValue,
                dateTime,
                fileSystem);

            ecxManager.EcxFile();
        }
    }
}
