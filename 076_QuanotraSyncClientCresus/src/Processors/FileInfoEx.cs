/*
 * Extension methods that move change-set and version data onto a FileInfo. ChangeSet runs the
 * local-copy comparison and stores its lists and status. In the Initialize case the lists are
 * cleared rather than copied. Update stamps the local machine as changer and bumps the version,
 * then sets the local step and CRC depending on the engine and mandate type.
 */
using Quanotra.Mandate.Model;

namespace Quanotra.Sync.Client.Cresus.Processors
{
    using FileInfo= Mandate.Model.Structure.FileInfo;

    public static class FileInfoEx
    {
        public static FileInfo ChangeSet(this FileInfo file, string itemPath, string folderId, string mandateId)
        {
            var changeSet = EntryComparer.ComputeChangeSetBasedOnLocalCopy(itemPath, folderId, mandateId, file);
            if (changeSet.Status == FileStatus.Initialize)
            {
                // An Initialize result carries no entry lists, so pending adds and removes are
                // reset to null.
                file = file.With(addEntries: null, removeEntries: null, status: FileStatus.Initialize);
            }
            else
            {
                file = file.With(addEntries: changeSet.AddEntries, removeEntries: changeSet.RemoveEntries, status:changeSet.Status);
            }
            return file;
        }

        /// <summary>
        /// A PilotClient engine on a Multi mandate increments the local step and stores crc32 + 1.
        /// Every other combination resets the step and stores the CRC unchanged.
        /// </summary>
        public static FileInfo Update(this FileInfo file, SyncEngine engine, MandateType mandateType, uint crc32)
        {
            var changer = engine.Host.MachineId;
            file = file
                .With()
                .WithLocalChanger(changer)
                .IncrementVersion();

            if (engine.Type == MandateType.PilotClient && mandateType == MandateType.Multi)
            {
                file = file
                    .IncrementLocalStep()
                    .With(crc32: crc32 + 1);
            }
            else
            {
                file = file
                    .ResetLocalStep()
                    .With(crc32: crc32);
            }
            return file;
        }
    }
}
