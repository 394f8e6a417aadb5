/*
 * Keeps per-document files in three working areas (tmp, cmt, exc) under a hidden folder set up by
 * InternalStorage, and lets callers add, list, locate and remove them by an id. Every add checks
 * the id and file name with CombineWithin so the target stays inside its area, creates the per-id
 * folder, and writes through WriteFile after an ISO-8859-1 round trip. Every remove ends with
 * CleanInternal, which prunes empty per-id folders and then empty areas, so later adds must
 * recreate folders, which CreateDirectory does. Reads, writes, listings and deletes go through
 * IFileSystem, while existence checks and directory creation use System.IO directly.
 */
using Quanotra.Synchro.Utility.IO.Model;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Quanotra.Synchro.InternalFolder
{
    public class InternalFolderManager
    {
        private readonly InternalStorage storage;

        /// <summary>
        /// Used to read sources, write, list and delete; existence checks and folder creation
        /// bypass it.
        /// </summary>
        private readonly IFileSystem fileSystem;

        public InternalFolderManager(string cresusDirectoryPath, IFileSystem fileSystem)
        {
            this.fileSystem = fileSystem        ;
            // Building storage touches the disk: it creates the .crsync layout and deletes stray
            // subfolders, so constructing a manager has side effects.
            storage = new InternalStorage(cresusDirectoryPath);
        }

        /// <summary>
        /// Add file to TempFolder belonging to the corresponding Cresus Filehandle.
        /// </summary>
        public async Task AddToTmp(string cresusId, string fileName, byte[] data)
        {
            // CombineWithin throws UnauthorizedAccessException before anything is created if the
            // id, e.g. "..\cmt", would lead outside the tmp area.
            var cresusTmpDirectory = CombineWithin(storage.TmpFolder, cresusId);
            CreateDirectory(cresusTmpDirectory);
            var filePath = CombineWithin(cresusTmpDirectory, fileName);

            // ISO-8859-1 maps each byte 0–255 to one char and back, so decoding here and encoding
            // again in WriteFile reproduces the input bytes exactly; e.g. 0xE9 becomes 'é' and is
            // written back as 0xE9.
            var stringData = Encoding.GetEncoding("iso-8859-1").GetString(data);

            await WriteFile(filePath, stringData).ConfigureAwait(false);
        }

        /// <summary>
        /// Add file to TempFolder belonging to the corresponding Cresus Filehandle.
        /// </summary>
        public async Task AddToTmp(string cresusId, string fileName, string originalFilePath)
        {
            var cresusTmpDirectory = CombineWithin(storage.TmpFolder, cresusId);
            CreateDirectory(cresusTmpDirectory);
            var tmpFile = CombineWithin(cresusTmpDirectory, fileName);

            // The whole source file is read into memory before the copy is written.
            var data = await fileSystem.CreateReader(originalFilePath).ReadFileData().ConfigureAwait(false);
            var stringData = Encoding.GetEncoding("iso-8859-1").GetString(data);

            await WriteFile(tmpFile, stringData).ConfigureAwait(false);
        }

        /// <summary>
        /// Add file to CommonFolder belonging to the corresponding Cresus Filehandle.
        /// </summary>
        public async Task AddToCmt(string cresusId, string fileName, string originalFilePath)
        {
            // A missing source is only traced and skipped, with no exception; the tmp variant of
            // this copy has no such check.
            if (!System.IO.File.Exists(originalFilePath))
            {
                Trace.WriteLine("----- SyncClient -> Try to add emptyFile or not existing into Cmt");
                return;
            }

            var cresusCmtDirectory = CombineWithin(storage.CmtFolder, cresusId);
            CreateDirectory(cresusCmtDirectory);
            var cmtFile = CombineWithin(cresusCmtDirectory, fileName);

            var data = await fileSystem.CreateReader(originalFilePath).ReadFileData().ConfigureAwait(false);
            var stringData = Encoding.GetEncoding("iso-8859-1").GetString(data);
            await WriteFile(cmtFile, stringData).ConfigureAwait(false);
        }

        /// <summary>
        /// Add file to ExchangeFolder belonging to the corresponding Cresus Filehandle.
        /// </summary>
        public async Task AddToExchange(string cresusId, string fileName, byte[] data)
        {
            var cresusBaseDirectory = CombineWithin(storage.ExchangeFolder, cresusId);
            CreateDirectory(cresusBaseDirectory);
            var newFilePath = CombineWithin(cresusBaseDirectory, fileName);

            // Paths of 260 characters or more throw SyncException with TooLongPath; the check runs
            // after the per-id folder was created, so that folder can stay behind empty until
            // CleanInternal removes it.
            if (newFilePath.Length > 259)
            {
                throw new Exception.SyncException("", Exception.ErrorCode.TooLongPath, newFilePath);
            }

            var stringData = Encoding.GetEncoding("iso-8859-1").GetString(data);
            await WriteFile(newFilePath, stringData).ConfigureAwait(false);
        }

        /// <summary>
        /// Remove all files from a cmt directory or only a filename in cmt directory.
        /// </summary>
        public async Task RemoveFromCmt(string cresusId, string cmtFileName = null)
        {
            var cresusCmtDirectory = CombineWithin(storage.CmtFolder, cresusId);
            // A null name deletes the whole per-id folder, a given name just that file;
            // CleanInternal then prunes folders left empty, which can remove the cmt area itself.
            if (cmtFileName == null)
            {
                fileSystem.DeleteDirectory(cresusCmtDirectory);
            }
            else
            {
                var cmtFile = CombineWithin(cresusCmtDirectory, cmtFileName);
                fileSystem.DeleteFile(cmtFile);
            }

            await CleanInternal(cresusId);
        }

        /// <summary>
        /// Remove all files from a tmp directory or only a filename in tmp directory.
        /// </summary>
        public async Task RemoveFromTmp(string cresusId, string tmpFileName = null)
        {
            var cresusTmpDirectory = CombineWithin(storage.TmpFolder, cresusId);
            if (tmpFileName == null)
            {
                fileSystem.DeleteDirectory(cresusTmpDirectory);
            }
            else
            {
                var tmpFile = CombineWithin(cresusTmpDirectory, tmpFileName);
                fileSystem.DeleteFile(tmpFile);
            }

            await CleanInternal(cresusId);
        }

        /// <summary>
        /// Remove all files from a exchange directory.
        /// </summary>
        public async Task RemoveFromExchange(string cresusId)
        {
            var cresusExchangeDirectory = CombineWithin(storage.ExchangeFolder, cresusId);
            fileSystem.DeleteDirectory(cresusExchangeDirectory);

            await CleanInternal(cresusId);
        }

        /// <summary>
        /// Deletes each .tcc file directly in the id's exchange folder whose file name differs,
        /// case-sensitively, from tccFileTokeep; e.g. with a.tcc and b.tcc present and "b.tcc"
        /// kept, only a.tcc goes, and if no name matches every .tcc file is deleted. Files of other
        /// types stay.
        /// </summary>
        public async Task RemoveOldlocaleFromExchange(string cresusId, string tccFileTokeep)
        {
            var cresusExchangeDirectory = CombineWithin(storage.ExchangeFolder, cresusId);
            foreach (var tccFilePath in await fileSystem.GetDirectoryFiles(cresusExchangeDirectory, "*.tcc"))
            {
                if(Path.GetFileName(tccFilePath) != tccFileTokeep)
                    fileSystem.DeleteFile(tccFilePath);
            }

            await CleanInternal(cresusId);
        }

        /// <summary>
        ///  Return all Tmp filepaths directory, or only filepaths inside a specific cresusId tmp directory.
        /// </summary>
        public IEnumerable<string> GetFromTmp(string cresusId = null)
        {
            // With no id, this returns the per-document subfolders themselves rather than files.
            // The lookup goes through Directory directly and returns an empty list if the tmp area
            // was removed by CleanInternal.
            if (cresusId == null)
            {
                return Directory.Exists(storage.TmpFolder) ? Directory.GetDirectories(storage.TmpFolder).ToList() : new List<string>();
            }
            else
            {
                var cresusTmpDirectory = Path.Combine(storage.TmpFolder, cresusId);
                return fileSystem.GetFiles(cresusTmpDirectory, "*", SearchOption.TopDirectoryOnly);
            }
        }


        /// <summary>
        ///  Return all exchange filepaths directory, or only filepaths inside a specific cresusId exchange directory.
        /// </summary>
        public IEnumerable<string> GetFromExchange(string cresusId = null)
        {
            // With no id this lists the per-id subfolders of the area; with an id it lists the
            // top-level files of that id's folder.
            if (cresusId == null)
            {
                return Directory.Exists(storage.ExchangeFolder) ? Directory.GetDirectories(storage.ExchangeFolder).ToList() : new List<string>();
            }
            else
            {
                var cresusExchangeDirectory = Path.Combine(storage.ExchangeFolder, cresusId);
                return fileSystem.GetFiles(cresusExchangeDirectory, "*", SearchOption.TopDirectoryOnly);
            }
        }

        /// <summary>
        ///  Return all common directory, or only filepaths inside a specific cresusId common directory.
        /// </summary>
        public IEnumerable<string> GetFromCmt(string cresusId = null)
        {
            if (cresusId == null)
            {
                return Directory.Exists(storage.CmtFolder) ? Directory.GetDirectories(storage.CmtFolder).ToList() : new List<string>();
            }
            else
            {
                var cresusCmtDirectory = Path.Combine(storage.CmtFolder, cresusId);
                return fileSystem.GetFiles(cresusCmtDirectory, "*", SearchOption.TopDirectoryOnly);
            }
        }

        /// <summary>
        /// A call with one argument binds to the listing overload above, since C# prefers the
        /// candidate that needs no default filled in, so this path builder is reached only with an
        /// explicit second argument.
        /// </summary>
        public string GetFromTmp(string cresusId, string fileName = null)
        {
            var cresusTmpDirectory = Path.Combine(storage.TmpFolder, cresusId);

            if (fileName == null)
            {
                return cresusTmpDirectory;
            }
            return Path.Combine(cresusTmpDirectory, fileName);
        }



        /// <summary>
        /// Only builds a path from the cmt area, id and optional name; nothing is checked or
        /// created on disk.
        /// </summary>
        public string GetFromCmt(string cresusId, string fileName = null)
        {
            var cresusCmtDirectory = Path.Combine(storage.CmtFolder, cresusId);

            if (fileName == null)
            {
                return cresusCmtDirectory;
            }
            return Path.Combine(cresusCmtDirectory, fileName);
        }

        public string GetFromExchange(string cresusId, string fileName = null)
        {
            var cresusExchangeDirectory = Path.Combine(storage.ExchangeFolder, cresusId);

            if (fileName == null)
            {
                return cresusExchangeDirectory;
            }

            return Path.Combine(cresusExchangeDirectory, fileName);
        }
        
        /// <summary>
        /// The identifier was read from or written to pathId.json when storage was built.
        /// </summary>
        public string GetPathId()
        {
            return storage.PathId; 
        }


        /// <summary>
        /// Combines the name onto the base and resolves both to full paths, so ".." segments and
        /// rooted names are judged by where they really land; e.g. base "C:\d\.crsync\tmp" with
        /// "..\cmt" resolves to "C:\d\.crsync\cmt" and throws.
        /// </summary>
        private static string CombineWithin(string baseDirectory, string name)
        {
            var combined = Path.Combine(baseDirectory, name);
            var basePath = Path.GetFullPath(baseDirectory);
            // The trailing separator keeps a sibling such as "tmp2" from passing as inside "tmp",
            // and it also rejects an empty name, whose full path equals the base without the
            // separator.
            var prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            // The comparison ignores case, so "TMP\x" under "tmp" is accepted.
            if (!Path.GetFullPath(combined).StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase))
            {
                throw new System.UnauthorizedAccessException("Path is outside of the internal folder: " + combined);
            }
            return combined;
        }

        /// <summary>
        /// Directory.CreateDirectory also creates missing parents, so this restores an area folder
        /// that CleanInternal deleted.
        /// </summary>
        private void CreateDirectory(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }

        /// <summary>
        /// Writes the string with ISO-8859-1 through the IFileSystem writer, then flushes and
        /// closes it so the writer is finished before the returned task completes.
        /// </summary>
        public async Task WriteFile(string filePath, string data)
        {
            var fileWriter = fileSystem.CreateWriter(filePath);
            await fileWriter.WriteFile(data, false, Encoding.GetEncoding("iso-8859-1")).ConfigureAwait(false);
            await fileWriter.FlushAndClose().ConfigureAwait(false);
        }

        /// <summary>  
        ///  Remove empty directories.
        /// </summary>
        public async Task CleanInternal(string cresusId = null)
        {
            // With an id, each of its three per-id folders is deleted when GetFiles finds nothing
            // at its top level.
            if (cresusId != null)
            {
                // Remove exchange directory if empty.
                var exchangeDirectoryPath = CombineWithin(storage.ExchangeFolder, cresusId);

                if (Directory.Exists(exchangeDirectoryPath))
                {
                    var filePaths = fileSystem.GetFiles(exchangeDirectoryPath, "*", SearchOption.TopDirectoryOnly);
                    if (filePaths.Any() == false)
                    {
                        fileSystem.DeleteDirectory(exchangeDirectoryPath);
                    }
                }
                // Remove tmp directory if empty.
                var tmpDirectoryPath = CombineWithin(storage.TmpFolder, cresusId);

                if (Directory.Exists(tmpDirectoryPath))
                {
                    var filePaths = fileSystem.GetFiles(tmpDirectoryPath, "*", SearchOption.TopDirectoryOnly);
                    if (filePaths.Any() == false)
                    {
                        fileSystem.DeleteDirectory(tmpDirectoryPath);
                    }
                }
                // Remove cmt directory if empty.
                var cmtDirectoryPath = CombineWithin(storage.CmtFolder, cresusId);

                if (Directory.Exists(cmtDirectoryPath))
                {
                    var filePaths = fileSystem.GetFiles(cmtDirectoryPath, "*", SearchOption.TopDirectoryOnly);
                    if (filePaths.Any() == false)
                    {
                        fileSystem.DeleteDirectory(cmtDirectoryPath);
                    }
                }
            }

            // Remove subDirectories of ExchangeFolder if empty.
            if (Directory.Exists(storage.ExchangeFolder))
            {
                // Whatever the id, every subfolder of each area with no entries is deleted, so
                // cleaning one id can also remove other ids' empty folders.
                var exchangeSubDirectories = fileSystem.GetDirectories(storage.ExchangeFolder);
                foreach (var eschangeSubDirectory in exchangeSubDirectories)
                {
                    if ((await fileSystem.GetDirectoryFiles(eschangeSubDirectory, "*")).Any() == false)
                    {
                        fileSystem.DeleteDirectory(eschangeSubDirectory);
                    }
                }
                // The list is fetched again because the earlier one still names the folders just
                // deleted; when none remain, the area folder itself is removed.
                exchangeSubDirectories = fileSystem.GetDirectories(storage.ExchangeFolder);
                if(exchangeSubDirectories.Any() == false)
                {
                    fileSystem.DeleteDirectory(storage.ExchangeFolder);
                }
            }

            // Remove subDirectories of TmpFolder if empty.
            if (Directory.Exists(storage.TmpFolder))
            {
                var tmpSubDirectories = fileSystem.GetDirectories(storage.TmpFolder);
                foreach (var eschangeSubDirectory in tmpSubDirectories)
                {
                    if ((await fileSystem.GetDirectoryFiles(eschangeSubDirectory, "*")).Any() == false)
                    {
                        fileSystem.DeleteDirectory(eschangeSubDirectory);
                    }
                }
                tmpSubDirectories = fileSystem.GetDirectories(storage.TmpFolder);
                if (tmpSubDirectories.Any() == false)
                {
                    fileSystem.DeleteDirectory(storage.TmpFolder);
                }
            }

            // Remove subDirectories of cmt directory if empty.
            if (Directory.Exists(storage.CmtFolder))
            {
                var cmtSubDirectories = fileSystem.GetDirectories(storage.CmtFolder);
                foreach (var eschangeSubDirectory in cmtSubDirectories)
                {
                    if ((await fileSystem.GetDirectoryFiles(eschangeSubDirectory, "*")).Any() == false)
                    {
                        fileSystem.DeleteDirectory(eschangeSubDirectory);
                    }
                }
                cmtSubDirectories = fileSystem.GetDirectories(storage.CmtFolder);
                if (cmtSubDirectories.Any() == false)
                {
                    fileSystem.DeleteDirectory(storage.CmtFolder);
                }
            }
        }
    }
}
