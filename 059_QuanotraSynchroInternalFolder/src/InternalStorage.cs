/*
 * Sets up the on-disk layout under the given folder: a hidden .crsync folder holding exc, tmp and
 * cmt, plus a pathId.json that gives the folder a lasting identifier. The constructor stores
 * MainFolder first because every other path is derived from it, builds the layout, then deletes
 * any other subfolders of .crsync.
 */
using System.IO;
using Newtonsoft.Json.Linq;

namespace Quanotra.Synchro.InternalFolder
{
    internal class InternalStorage
    {
        public InternalStorage(string cresusPath)
        {
            this.MainFolder = cresusPath;
            this.CreateCrsyncFolderAndSubFolders();
            this.CleanOldFolders();
        }

        public string MainFolder { get; private set; }

        public string CrsyncFolder { get; private set; }

        public string ExchangeFolder { get; private set; }

        public string TmpFolder { get; private set; }

        public string CmtFolder { get; private set; }

        public string PathId { get; private set; }

        private void CreateCrsyncFolderAndSubFolders()
        {
            this.CrsyncFolder = Path.Combine(this.MainFolder, ".crsync");
            this.ExchangeFolder = Path.Combine(this.CrsyncFolder, "exc");
            this.TmpFolder = Path.Combine(this.CrsyncFolder, "tmp");
            this.CmtFolder = Path.Combine(this.CrsyncFolder, "cmt");

            // Only .crsync is marked hidden, and only when this call creates it; an existing
            // folder keeps its attributes.
            CreateDirectory(this.CrsyncFolder, true);
            CreateDirectory(this.ExchangeFolder);
            CreateDirectory(this.TmpFolder);
            CreateDirectory(this.CmtFolder);

            // Runs after .crsync exists because pathId.json is read from or written into it.
            this.CreatePathId();
        }

        private void CleanOldFolders()
        {
            var crsyncPath = Path.Combine(this.MainFolder, ".crsync");
            if (System.IO.Directory.Exists(crsyncPath))
            {
                foreach (var currentDirectory in System.IO.Directory.GetDirectories(crsyncPath))
                {
                    var directory = Path.GetFileName(currentDirectory);
                    // Every subfolder other than exc, tmp and cmt is deleted with its contents;
                    // failures are swallowed so construction still completes.
                    if (directory != "exc" && directory != "tmp" && directory != "cmt")
                    {
                        try
                        {
                            System.IO.Directory.Delete(currentDirectory, true);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }
        }

        private static void CreateDirectory(string directoryPath, bool hidden = false)
        {
            if (!Directory.Exists(directoryPath))
            {
                var directory = Directory.CreateDirectory(directoryPath);
                if (hidden)
                {
                    directory.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                }
            }
        }

        private void CreatePathId()
        {
            var jsonFilepath = System.IO.Path.Combine(
                this.CrsyncFolder,
                "pathId.json"
                );

            if (System.IO.File.Exists(jsonFilepath) == true)
            {
                var json = System.IO.File.ReadAllText(jsonFilepath, System.Text.Encoding.UTF8);
                var obj = JObject.Parse(json);
                // A file without a pathId key yields an empty PathId rather than a new one.
                this.PathId = obj["pathId"]?.ToObject<string>() ?? "";
            }
            else
            {
                // The "N" format gives 32 hex digits without hyphens; the file is written once and
                // read on later runs, so the id stays the same for this folder.
                this.PathId = System.Guid.NewGuid().ToString("N");
                var jsonData = "{\"pathId\": \"" + this.PathId + "\"}";
                System.IO.File.WriteAllText(jsonFilepath, jsonData);
            }
        }
    }
}
