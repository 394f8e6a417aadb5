/*
 * Regenerates the Salx exchange file for a folder. It gathers CRP entries from the Cre and Mch
 * folders of the machines in the shared state via UpdateProcessor.GetCrpInfos, then passes them to
 * EcxManager, which writes the file, together with the unique value and timestamp read from the
 * folder's long files.
 */
using Quanotra.Mandate.Model.Structure;

using Quanotra.Sync.Client.Cresus.Processors.Model;
using Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile;

namespace Quanotra.Sync.Client.Cresus.Processors.Salaire
{
    public class CresusSalxSyncUpdateProcessor : IUpdateProcessor
    {
        public void UpdateFile(SharedInfo shared, FolderInfo info, string mandateId, Utility.IO.Model.FileSystem.IFileSystem fileSystem)
        {
            var crpInfo = UpdateProcessor.GetCrpInfos(shared.Machines, info, mandateId, fileSystem, out long uniqueValue, out var dateTime);

            new EcxManager(Mandate.Model.ProcessorType.Salx, info.FileName, info.Path, null, null, null, crpInfo, info.DateRange, uniqueValue, dateTime, fileSystem).EcxFile();
        }
    }
}
