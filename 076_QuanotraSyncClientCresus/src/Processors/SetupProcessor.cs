/*
 * Helpers used when a Cresus file is attached to a mandate. They create an empty FolderInfo and
 * register it under the local machine in SharedInfo. They refuse to attach a salary, invoicing or
 * Crb file whose companion file already lists accounting files. They also recover the on-disk
 * spelling of a file name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alririo.Localization;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile;
using Quanotra.Sync.Client.Exception;
using Quanotra.Sync.Common;
using Quanotra.Utility;
using Quanotra.Utility.IO.Model.FileSystem;
using NGettext;
using FileInfo = Quanotra.Mandate.Model.Structure.FileInfo;

namespace Quanotra.Sync.Client.Cresus.Processors
{
    public class SetupProcessor
    {
        /// <summary>
        /// Example: "D:\data\Books.cre" gives the folder path "D:\data" and the folder id "Books".
        /// The folder starts with no files and AttachState.None.
        /// </summary>
        public static SharedInfo AddEmptyFolder(SharedInfo shared, string filePath, ProcessorType type, DateRange range, string softwareId, System.Guid machineId)
        {
            var path = Path.GetDirectoryName(filePath);
            var folderId = Path.GetFileNameWithoutExtension(filePath);
            var files = new List<FileInfo>();
            var folder = new FolderInfo(type, path, files, folderId, softwareId, null, range, AttachState.None);
            return AddFolderToShared(shared, folder, machineId);
        }

        /// <summary>
        /// Only .salx, .fac and .crb files are checked, after lower-casing, so ".FAC" is checked
        /// too. Any other extension returns without checking.
        /// </summary>
        public static void CheckCanAttach(string filePath, IFileSystem fileSystem)
        {
            var ext = Path.GetExtension(filePath).ToLowerInvariant();
            string complementExtension = default;

            switch (ext)
            {
                case ".salx":
                    complementExtension = ".ecs";
                    break;
                
                case ".fac":
                    complementExtension = ".ecf";
                    break;
                
                case ".crb":
                    complementExtension = ".ecb";
                    break;
                
                default:
                    return;
            }

            var shortFileName = Path.GetFileNameWithoutExtension(filePath);
            // Example: "Pay.salx" searches for "Pay.ecs" in the same directory only.
            var searchPattern = $"{shortFileName}{complementExtension}";
            var folder =  Path.GetDirectoryName(filePath);
            var foundFiles = fileSystem.GetFiles(folder, searchPattern, SearchOption.TopDirectoryOnly);               
            // Only the first matching companion file is read.
            if (foundFiles.Count() > 0)
            {               
                var comptaFiles = GetAccountingFiles(foundFiles.First());
                if (comptaFiles.Count > 0)
                    throw new SyncException(Catalog.GetString("File {0} already connected to a compta", shortFileName), ErrorCode.Attached) { AccountingFiles = comptaFiles};
            }
        }
        
        /// <summary>
        /// Returns the full path as GetFiles reports it, with the on-disk casing, or an empty
        /// string when no file in the folder matches.
        /// </summary>
        public static string GetFileCase(string path, IFileSystem fileSystem)
        {
            var folder = Path.GetDirectoryName(path);
            var files = fileSystem.GetFiles(folder, "*", SearchOption.TopDirectoryOnly);            
            var fileName = Path.GetFileName(path);
            var foundFileName = "";
            //we search tha case in the folder to insert the correct case in the agent/webapp ( to not have small inconsistency in the file )
            foreach (var file in files)
            {
                var possibleFileName = Path.GetFileName(file);
                if(FileAndDirectory.AreSameFile(fileName, possibleFileName, path))
                {
                    foundFileName = file;
                    break;
                }
            }
            return foundFileName;
        }

        /// <summary>
        /// If the local machine already exists, the folder is added to it and the machine is
        /// replaced. Otherwise a new MachineInfo holding just this folder is added. The SharedInfo
        /// that Update or Add returns is passed back, and callers must use it.
        /// </summary>
        public static SharedInfo AddFolderToShared(SharedInfo shared, FolderInfo folder, System.Guid machineId)
        {            
            var machine = shared.GetLocal(machineId);

            MachineInfo update;
            SharedInfo updated;

            if (machine != null)
            {
                update = machine.Add(folder);
                updated = shared.Update(update);
            }
            else
            {
                update = new MachineInfo(machineId, folder);
                updated = shared.Add(update);
            }

            return updated;
        }

        #region Static methods

        /// <summary>
        /// Reads the companion file, extracts its crp records and keeps only their file names,
        /// without directories.
        /// </summary>
        private static List<string> GetAccountingFiles(string shortFilePath)
        {
            
            var crps = ShortFileReader.ExtractCrps(TextFile.ReadAllLines(shortFilePath));
            List<string> paths = new List<string>();
            foreach (var crp in crps)
            {               
                var path = Path.GetFileName(crp.FileName);                
                paths.Add(path);
            }
            
            return paths;
        }        

        #endregion

        #region Private Properties

        /// <summary>
        /// The catalog is looked up on every access, so a change to the configured culture applies
        /// to later messages.
        /// </summary>
        private static ICatalog Catalog
        {
            get { return CatalogRepository.Default.GetCatalog<SetupProcessor>(SyncConfiguration.Current.Culture); }
        }

        #endregion
    }
}
