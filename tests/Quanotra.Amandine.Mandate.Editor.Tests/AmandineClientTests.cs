/*
 * Builds a temporary user data folder holding a firm folder, a .cre file whose embedded
 * FileDescription names a file Guid, and a catalog with one mandate for that folder. It checks
 * that the Guid is read from the file and leads back to the mandate, that a wrong path is reported
 * and that an unknown Guid gives null. A second test checks that a folder marked by a GestionPE
 * pe.ini maps to the GestionPE mandate with its .salx files.
 */
using System.Text.Json;
using Obretec.Synchro.Model;
using Quanotra.Amandine.Mandate.Editor;
using Quanotra.Synchro.Exception;

namespace Quanotra.Amandine.Mandate.Editor.Tests
{
    public class AmandineClientTests
    {
        [Fact]
        public async Task MandateOwningAFile_IsFoundFromTheFileGuid()
        {
            var home = Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            var dir = Directory.CreateDirectory(Path.Combine(home, "Firm")).FullName;
            var guid = Guid.NewGuid();
            var cre = Path.Combine(dir, "Compta.cre");
            // The text is a prefix ending at the second asterisk, then XML; GetFileGuid must
            // return the id attribute of the File element.
            File.WriteAllText(cre, "bin*E7BCA81D14CD457E818CDB8578E14C8D*" + $"<FileDescription><File id=\"{guid}\"/></FileDescription>rest");
            var folder = new FolderInfo(ProcessorType.Compta, dir, null, "Compta", guid.ToString(), null, default, AttachState.None, false);
            var shared = new SharedInfo(new[] { new MachineInfo(Guid.NewGuid(), folder) }, new string[0]);
            var catalog = Directory.CreateDirectory(Path.Combine(home, "Quanotra", "Cresus Synchro", "Catalog")).FullName;
            // Saved as m1.json in the catalog folder under XDG_DATA_HOME, where the mandate
            // lookups below find it by config id.
            File.WriteAllText(Path.Combine(catalog, "m1.json"), JsonSerializer.Serialize(new MandateInfo(new ConnectionInfo("b", "k", null), shared, "m1", "Firm", "", MandateType.Private, "crsync-7", BucketStatus.NotUpdated, default, 0)));

            var fileGuid = await AmandineClient.GetFileGuid(cre);
            // The Guid is passed in N format, without dashes, while the folder info holds the
            // dashed form, and the lookup still matches.
            var mandate = await AmandineClient.FindMandate(fileGuid.ToString("N"), path: dir);

            Assert.Equal(guid, fileGuid);
            Assert.Equal(("m1", "Firm"), (mandate.ConfigId, mandate.Name));
            Assert.Equal(MandateType.Private, (await AmandineClient.GetMandateInfo(mandate.ConfigId)).Type);
            // The right Guid with a path other than the mandate's folder is reported as a wrong
            // path, not as not found.
            var moved = await Assert.ThrowsAsync<SyncException>(() => AmandineClient.FindMandate(guid.ToString(), path: home));
            Assert.Equal(ErrorCode.WrongPath, moved.ErrorCode);
            // A Guid that no mandate knows gives null.
            Assert.Null(await AmandineClient.FindMandate(Guid.NewGuid().ToString(), path: dir));
        }

        [Fact]
        public async Task GestionPEFolder_BelongsToTheGestionPEMandate()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(dir, "pe.ini"), "// Generated automatically by GestionPE\n");
            File.WriteAllText(Path.Combine(dir, "pe-2024.salx"), "");
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "");

            // The id given matches nothing; the folder's pe.ini decides the mandate.
            var mandate = await AmandineClient.FindMandate("any", path: dir);

            Assert.Equal(PrivateKeys.GestionPEId, mandate.ConfigId);
            // Of the three files, only the .salx one is listed; pe.ini and notes.txt are left out.
            Assert.Equal(new[] { Path.Combine(dir, "pe-2024.salx") }, mandate.LocalFilePaths);
        }
    }
}
