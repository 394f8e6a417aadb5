/*
 * Drives CommonVerify.VerifyAdd for a Compta ledger in a temporary folder, through a local wrapper
 * that fixes every argument except the shared state, the mandates and the path. A free file must
 * be accepted with its id and its 2024 period. Three cases must be refused: a missing file, an
 * overlapping folder on another machine, and a file already registered in a mandate's shared
 * state.
 */
using Obretec.Synchro.Model;
using Quanotra.Synchro.Exception;
using Quanotra.Synchro.Model;
using Quanotra.Synchro.Processors.Common;
using Quanotra.Synchro.Utility.IO.Platform.Win32;

namespace Quanotra.Synchro.Processors.Common.Tests
{
    public class CommonVerifyTests
    {
        [Fact]
        public async Task Attaching_IsRefusedForAMissingFileAnOverlapOrAnAttachedFile()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var cre = Path.Combine(dir, "Compta.cre");
            var id = Guid.NewGuid().ToString();
            File.WriteAllText(cre, "*E7BCA81D14CD457E818CDB8578E14C8D*" + $"<FileDescription><File id=\"{id}\"/></FileDescription>");
            // The .crp beside the ledger gives the period; DATEBEG and DATEEND, read as
            // day.month.year, make the range of 2024 to 2024 that is asserted below.
            File.WriteAllText(Path.ChangeExtension(cre, ".crp"), "DATEBEG=01.01.2024\nDATEEND=31.12.2024\n");
            var fileSystem = new FileSystem();
            var machine = Guid.NewGuid();
            var none = new List<MandateInfo>();
            Task<(bool canAttach, string folderId, DateRange folderRange, ErrorCode error, IEnumerable<string> accountingFiles)> Verify(SharedInfo shared, IEnumerable<MandateInfo> mandates, string path)
                => CommonVerify.VerifyAdd(ProcessorType.Compta, mandates, shared, MandateType.Private, path, fileSystem, true, false, new List<EcxInfo>(), false);

            var free = await Verify(SharedInfo.Empty, none, cre);
            Assert.Equal((true, id, 2024, 2024), (free.canAttach, free.folderId, free.folderRange.First.Year, free.folderRange.Last.Year));
            Assert.Equal(ErrorCode.ComptaFileNotFound, (await Verify(SharedInfo.Empty, none, cre + ".old")).error);

            // Runs from June 2024 to May 2025, so it overlaps the ledger's 2024 period by seven
            // months.
            var other = new FolderInfo(ProcessorType.Compta, dir, null, "Other", Guid.NewGuid().ToString(), null, new DateRange(new Date(2024, 6, 1), new Date(2025, 5, 31)), AttachState.None, false);
            var shared = new SharedInfo(new[] { new MachineInfo(machine, other) }, new string[0]);
            Assert.Equal(ErrorCode.AnotherFolderOverlap, (await Verify(shared, none, cre)).error);

            // Registers the ledger itself, with the id and range found by the first call, so the
            // mandate below already holds it.
            shared = CommonSetup.Add(SharedInfo.Empty, cre, id, free.folderRange, null, ProcessorType.Compta, machine);
            var attached = new[] { new MandateInfo(null, shared, "m1", "", "", MandateType.Private, "", BucketStatus.NotUpdated, default, 0) };
            Assert.Equal(ErrorCode.FolderAlreadyConnected, (await Verify(SharedInfo.Empty, attached, cre)).error);
        }
    }
}
