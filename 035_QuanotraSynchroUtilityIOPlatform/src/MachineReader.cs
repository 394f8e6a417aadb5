using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;

namespace Quanotra.Synchro.Utility.IO.Platform.Win32;

/// <summary>
/// Reads the id of this machine from the line "machine:&lt;guid&gt;" of the updater's global
/// settings file, writing a new id there when it has none.
/// </summary>
public class MachineReader
{
    private readonly IFileSystem fileSystem;

    public MachineReader(IFileSystem fileSystem)
    {
        this.fileSystem = fileSystem;
    }

    public async Task<Guid> GetMachineId()
    {
        const string prefix = "machine:";
        var folder = Path.Combine(this.fileSystem.GetLocalAppDataPath(), "Quanotra");
        var path = Path.Combine(folder, "CresusUpdater (global).settings");

        if (this.fileSystem.FileExists(path))
        {
            var lines = await this.fileSystem.CreateReader(path).ReadLines().ConfigureAwait(false);
            var line = lines.FirstOrDefault(l => l.StartsWith(prefix));
            if (line != null)
            {
                return Guid.Parse(line.Substring(prefix.Length));
            }
        }

        var machineId = Guid.NewGuid();
        this.fileSystem.CreateDirectory(folder);
        var writer = this.fileSystem.CreateWriter(path);
        await writer.WriteFile(prefix + machineId, false).ConfigureAwait(false);
        await writer.FlushAndClose().ConfigureAwait(false);
        return machineId;
    }
}
