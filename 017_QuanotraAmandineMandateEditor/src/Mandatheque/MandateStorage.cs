/*
 * Loads mandate descriptions from a local catalog folder holding one JSON file per mandate id,
 * reading through the injected file system and deserializing each file with default
 * System.Text.Json options. Load returns null for an id without a file.
 */
using System.Text.Json;
using Obretec.Synchro.Model;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;

namespace Quanotra.Synchro.Mandatheque.Store.Storage
{
    public interface IMandateStorage
    {
        Task<IEnumerable<MandateInfo>> LoadAll();

        Task<MandateInfo> Load(string mandateId);
    }

    /// <summary>
    /// The local catalog of mandates: one "&lt;id&gt;.json" per mandate in the Catalog folder of the
    /// synchro folder under the local application data.
    /// </summary>
    public class MandateStorage : IMandateStorage
    {
        private readonly IFileSystem fileSystem;

        public MandateStorage(IFileSystem fileSystem)
        {
            this.fileSystem = fileSystem;
            // The folder path is fixed once, from the local application data path the file system
            // reports.
            this.CatalogFolder = Path.Combine(fileSystem.GetLocalAppDataPath(), "Quanotra", "Cresus Synchro", "Catalog");
        }

        public string CatalogFolder { get; }

        public async Task<IEnumerable<MandateInfo>> LoadAll()
        {
            // A catalog folder not yet created yields an empty list instead of an error.
            if (!Directory.Exists(this.CatalogFolder))
            {
                return new List<MandateInfo>();
            }

            var mandates = new List<MandateInfo>();
            foreach (var file in this.fileSystem.GetFiles(this.CatalogFolder, "*.json"))
            {
                // Files are read one after another; an exception from any file ends LoadAll with
                // no partial result.
                mandates.Add(await this.Read(file).ConfigureAwait(false));
            }

            return mandates;
        }

        public async Task<MandateInfo> Load(string mandateId)
        {
            var file = Path.Combine(this.CatalogFolder, mandateId + ".json");
            return this.fileSystem.FileExists(file) ? await this.Read(file).ConfigureAwait(false) : null;
        }

        private async Task<MandateInfo> Read(string file)
        {
            return JsonSerializer.Deserialize<MandateInfo>(await this.fileSystem.CreateReader(file).ReadFile().ConfigureAwait(false));
        }
    }
}
