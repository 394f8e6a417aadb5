/*
 * Lays out and maintains a hidden working tree under sourcePath/.crsync. It holds one subfolder
 * per mandateId, each with an exchange folder and a tmp folder, and those in turn hold one
 * subfolder per cresusId; a pathId.json sits at the .crsync root. The GetOrCreate methods chain
 * from the root down, each calling the level above so every ancestor exists before a child is
 * combined and created, and each returns the absolute path of the deepest level. The Remove
 * methods instead build the same paths with Path.Combine directly, so cleanup never creates
 * folders, and they end in DeleteFolder or DoDelete, which clear file attributes before deleting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quanotra.Utility;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Sync.Storage
{
    public class InternalFolder
    {
        /// <summary>
        /// Folder names for the three fixed levels of the tree; tmpName has no public accessor,
        /// unlike the other two.
        /// </summary>
        static private string crsyncName = ".crsync";
        static private string exchangeName = "exc";
        static private string tmpName = "tmp";

        static public string                        CrsyncName
        {
            get
            {
                return InternalFolder.crsyncName;
            }
        }

        static public string                        ExchangeName
        {
            get
            {
                return InternalFolder.exchangeName;
            }
        }

        /// <summary>
        /// Ensures that sourcePath/.crsync and sourcePath/.crsync/{mandateId} both exist, and
        /// returns the latter. The Hidden attribute is applied only when a folder is created here,
        /// so an existing folder keeps the attributes it already has.
        /// </summary>
        static private string                       GetOrCreateCrsync
        (
            string                                  sourcePath,
            string                                  mandateId
        )
        {
            string                                  crsyncPath = Path.Combine(sourcePath, InternalFolder.crsyncName);

            if (!Directory.Exists(crsyncPath))
            {
                Directory.CreateDirectory(crsyncPath).Attributes = FileAttributes.Hidden | FileAttributes.Directory;
            }

            string                                  crsyncMandatePath = Path.Combine(crsyncPath, mandateId);

            if (!Directory.Exists(crsyncMandatePath))
            {
                Directory.CreateDirectory(crsyncMandatePath).Attributes = FileAttributes.Hidden | FileAttributes.Directory;
            }

            return crsyncMandatePath;
        }

        static public string                        GetOrCreateExchange
        (
            string                                  sourcePath,
            string                                  mandateId
        )
        {
            // The mandate level must exist first, because exchangePath is combined from the path
            // GetOrCreateCrsync returns. With sourcePath "D:\Books" and mandateId "m1" this yields
            // D:\Books\.crsync\m1\exc.
            string                                  exchangePath = Path.Combine(InternalFolder.GetOrCreateCrsync(sourcePath, mandateId), InternalFolder.exchangeName);

            if (!Directory.Exists(exchangePath))
            {
                Directory.CreateDirectory(exchangePath);
            }

            return exchangePath;
        }

        static public string                        GetOrCreateTmp
        (
            string                                  sourcePath,
            string                                  mandateId
        )
        {
            // Same chain as the exchange folder, ending in the tmp level, for example
            // D:\Books\.crsync\m1\tmp.
            string                                  tmpPath = Path.Combine(InternalFolder.GetOrCreateCrsync(sourcePath, mandateId), InternalFolder.tmpName);

            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }

            return tmpPath;
        }


        static public string                        GetOrCreateExchangeId
        (
            string                                  sourcePath,
            string                                  mandateId,
            string                                  cresusId
        )
        {
            // Creates one folder per cresusId under exc. The chain creates .crsync, the mandate
            // folder and exc as needed, so a single call on a fresh source builds four levels.
            string                                  exchangePath = Path.Combine(InternalFolder.GetOrCreateExchange(sourcePath, mandateId), cresusId);

            if (!Directory.Exists(exchangePath))
            {
                Directory.CreateDirectory(exchangePath);
            }

            return exchangePath;
        }

        static public string                        GetOrCreateTmpId
        (
            string                                  sourcePath,
            string                                  mandateId,
            string                                  cresusId
        )
        {
            string                                  tmpPath = Path.Combine(InternalFolder.GetOrCreateTmp(sourcePath, mandateId), cresusId);

            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }

            return tmpPath;
        }

        /// <summary>
        /// Returns an identifier for sourcePath that does not depend on any mandate. The first call
        /// writes it to pathId.json, and later calls read it back.
        /// </summary>
        static public string                        GetOrCreatePathId
        (
            string                                  sourcePath
        )
        {
            string                                  crsyncPath = Path.Combine(sourcePath, InternalFolder.crsyncName);

            if (!Directory.Exists(crsyncPath))
            {
                Directory.CreateDirectory(crsyncPath).Attributes = FileAttributes.Hidden | FileAttributes.Directory;
            }

            string                                  crsyncPathIdPath = Path.Combine(crsyncPath, "pathId.json");
            // A fresh GUID in the "N" format (32 hex digits, no hyphens) is drawn on every call.
            // It is persisted only when pathId.json is absent; otherwise it is replaced below by
            // the stored value.
            string                                  pathId = Guid.NewGuid().ToString("N");
            string                                  crsyncPathIdContent = "{\"pathId\": \"" + pathId + "\"}";

            if (!File.Exists(crsyncPathIdPath))
            {
                TextFile.ManageFile(crsyncPathIdPath, new List<string>{ crsyncPathIdContent }, WritingType.Text);

                // The file is marked ReadOnly and Hidden after writing. The existence check above
                // means this branch never has to write over an already read-only file.
                File.SetAttributes(crsyncPathIdPath, FileAttributes.ReadOnly | FileAttributes.Hidden);
            }
            else
            {
                crsyncPathIdContent = TextFile.ReadAllText(crsyncPathIdPath);
                Newtonsoft.Json.Linq.JObject            obj = Newtonsoft.Json.Linq.JObject.Parse(crsyncPathIdContent);

                // The stored JSON must contain a pathId property. Newtonsoft's GetValue returns
                // null when the property is missing, and calling ToString on that null throws.
                pathId = obj.GetValue("pathId").ToString();
            }

            return pathId;
        }

        static public Dictionary<string, string>    GetExchangeFiles
        (
            string                                  sourcePath,
            string                                  mandateId,
            string                                  cresusId,
            IFileSystem                             fileSystem
        )
        {
            // Creates the exchange folder chain if needed, then lists only its top level through
            // the injected fileSystem. The result maps each bare file name to the full path
            // returned by GetFiles, so a new cresusId folder gives an empty dictionary rather than
            // an error.
            string                                  exchangeIdPath = InternalFolder.GetOrCreateExchangeId(sourcePath, mandateId, cresusId);

            return fileSystem.GetFiles(exchangeIdPath, "*", SearchOption.TopDirectoryOnly).ToDictionary(x => Path.GetFileName(x), x => x);
        }

        static public Dictionary<string, string>    GetExchangeFolders
        (
            string                                  sourcePath,
            string                                  mandateId
        )
        {
            string                                  exchangePath = InternalFolder.GetOrCreateExchange(sourcePath, mandateId);

            // Keys are the folder names at the cresusId level and values are their full paths. The
            // exchange folder is created if absent, so a new mandate gives an empty dictionary.
            return Directory.GetDirectories(exchangePath).ToDictionary(d => new DirectoryInfo(d).Name, d => d);
        }

        static public void                          RemoveIfEmpty
        (
            IEnumerable<string>                     localFolders,
            string                                  mandateId
        )
        {
            // Each entry is a source path; .crsync and mandateId are appended here. Only files
            // count toward emptiness, searched through all subfolders, so a mandate folder holding
            // just empty exc and tmp folders is still deleted.
            foreach(string localFolder in localFolders)
            {
                var                                     localMandateFolder = Path.Combine(localFolder, InternalFolder.crsyncName, mandateId);

                if (Directory.Exists(localMandateFolder) && Directory.GetFiles(localMandateFolder, "*", SearchOption.AllDirectories).Length == 0)
                {
                    InternalFolder.DeleteFolder(localMandateFolder);
                }
            }
        }

        static public void                          RemoveExchangeFolder
        (
            string                                  sourcePath,
            string                                  mandateId
        )
        {
            // The path is built directly instead of through GetOrCreateExchange, so removing a
            // folder that was never made does not create it first; DeleteFolder then does nothing.
            InternalFolder.DeleteFolder(Path.Combine(sourcePath, InternalFolder.crsyncName, mandateId, InternalFolder.exchangeName));
        }

        static public void                          RemoveExchangeIdFolder
        (
            string                                  sourcePath,
            string                                  mandateId,
            string                                  cresusId
        )
        {
            InternalFolder.DeleteFolder(Path.Combine(sourcePath, InternalFolder.crsyncName, mandateId, InternalFolder.exchangeName, cresusId));
        }

        static public void                          RemoveTmpFolder
        (
            string                                  sourcePath,
            string                                  mandateId
        )
        {
            InternalFolder.DeleteFolder(Path.Combine(sourcePath, InternalFolder.crsyncName, mandateId, InternalFolder.tmpName));
        }

        static public void                          RemoveTmpFile
        (
            string                                  sourcePath,
            string                                  fileName,
            string                                  mandateId,
            string                                  cresusId
        )
        {
            // With sourcePath "D:\Books", fileName "ledger", mandateId "m1" and cresusId "c7",
            // this targets D:\Books\.crsync\m1\tmp\c7\ledger.tmp. Note that fileName comes before
            // mandateId in the parameter list.
            InternalFolder.DoDelete(Path.Combine(Path.Combine(sourcePath, InternalFolder.crsyncName, mandateId, InternalFolder.tmpName, cresusId), $"{fileName}.tmp"));
        }

        static private void                         DoDelete
        (
            string                                  filePath
        )
        {
            // A missing file is a no-op. Attributes are reset to Normal first because a ReadOnly
            // file cannot be deleted on Windows.
            if (File.Exists(filePath))
            {
                File.SetAttributes(filePath, FileAttributes.Normal);

                TextFile.Delete(filePath);
            }
        }

        static private void                         DeleteFolder
        (
            string                                  directoryPath
        )
        {
            if (Directory.Exists(directoryPath))
            {
                // The root folder and every file and subfolder beneath it are reset to Normal
                // before the recursive Delete. A ReadOnly entry anywhere in the tree would
                // otherwise make Delete(true) fail on Windows.
                DirectoryInfo                           directoryInfo = new DirectoryInfo(directoryPath) { Attributes = FileAttributes.Normal };

                foreach (var fileSystemInfo in directoryInfo.GetFileSystemInfos("*", System.IO.SearchOption.AllDirectories))
                {
                    fileSystemInfo.Attributes = FileAttributes.Normal;
                }

                directoryInfo.Delete(true);
            }
        }
    }
}
