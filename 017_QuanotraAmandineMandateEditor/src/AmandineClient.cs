/*
 * Static helpers that find mandate records and file identifiers, building a new `FileSystem` on
 * every call so that no state is shared between calls. `FindMandate` first checks whether the
 * directory is a PE-managed one. If not, it loads every mandate from the given or a new
 * `MandateStorage`, reduces the GUID to lowercase 32-digit form, and takes the first mandate with
 * a shared folder of that id. It then checks that the directory and file name match that folder,
 * throwing `SyncException` with `WrongPath` when they differ. `GetFileGuid` and `GetLinkedFiles`
 * read an id or the exchange entries of a single file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Quanotra.Synchro.ExchangeFile;
using Quanotra.Synchro.Exception;
using Quanotra.Synchro.Mandatheque;
using Quanotra.Synchro.Mandatheque.Store.Storage;
using Quanotra.Synchro.Model;
using Quanotra.Synchro.Processor.PE;
using Quanotra.Synchro.Processors.Common;
using Quanotra.Synchro.Utility.IO.Model;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;
using Quanotra.Synchro.Utility.IO.Platform.Win32;
using Obretec.Synchro.Model;

namespace Quanotra.Amandine.Mandate.Editor
{
    public class AmandineClient
    {
        /// <summary>
        /// Throws a plain `Exception` when the path does not exist, then reads the id from the main
        /// file chosen by `GetMainFile`; `Guid.Parse` throws `FormatException` when that id is not
        /// GUID text.
        /// </summary>
        public static async Task<Guid> GetFileGuid(string cresusFilePath)
        {
            var f = new FileSystem();
            if (!f.FileExists(cresusFilePath))
            {
                throw new Exception("File " + cresusFilePath + " not found");
            }
            return Guid.Parse(await CresusFileReader.GetId(GetMainFile(cresusFilePath),f));
        }

        /// <summary>
        /// A single exchange entry is returned as is, with no separator conversion.
        /// </summary>
        public static async Task<IEnumerable<string>> GetLinkedFiles(string cresusFilePath)
        {
            var cresusFile = new ExchangeFile_API(new FileSystem()).ReadExchange(cresusFilePath, true);

            if (cresusFile.Count() == 1)
            {
                return cresusFile.Select(e => e.Path);
            }

            var e1 = cresusFile;
            if (cresusFile.Count() != 1)
            {
                // With several entries, those with `Code` 1000000000 and those named test.cre in
                // any letter case are dropped.
                e1 = e1.Where(ei => ei.Code != 1000000000 && ei.Path.ToLowerInvariant() != "test.cre");
            }

            var res = e1.Select(e => e.Path);
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                // On macOS backslashes become forward slashes, so "sub\a.cre" turns into
                // "sub/a.cre".
                res = res.Select(e => e.Replace("\\", "/"));
            }
            // The `Where` and `Select` queries are deferred, so each enumeration of the result
            // runs the filters again.
            return await Task.FromResult(res);
        }

        /// <summary>
        /// Loads one mandate by id through `Mandatheque_API`, over the given storage or a new
        /// `MandateStorage` on the local file system.
        /// </summary>
        public static Task<MandateInfo> GetMandateInfo(string mandateId, IMandateStorage currentStorage = null)
        {
            var f = new FileSystem();
            return new Mandatheque_API(((currentStorage ?? new MandateStorage(f))), f).GetMandate(mandateId.ToString());
        }

        /// <summary>
        /// Passes a null file name, so only the directory is checked against the matched folder.
        /// </summary>
        public static async Task<IAmandineMandateInfo> FindMandate(string cresusGuid, string path, IMandateStorage currentStorage = null, bool force = false)
        {
            return await FindMandate(cresusGuid, path, null, currentStorage, force);

        }

        public static async Task<IAmandineMandateInfo> FindMandate(string cresusGuid, string cresusDirectory, string cresusFileName, IMandateStorage currentStorage = null, bool force = false)
        {
            var fileSystem = new FileSystem();
            // The PE check runs before any storage access; the mandate returned for such a
            // directory carries only `ConfigId` and `PeDirectory`.
            if (await Identifier.IsGestionPE(cresusDirectory, fileSystem))
            {
                return new AmandineMandate(PrivateKeys.GestionPEId, cresusDirectory);
            }
            var storage = currentStorage ?? new MandateStorage(fileSystem);
            var api = new Mandatheque_API(storage, fileSystem);

            var mandates = await api.GetAllMandates();
            var guidToFind = cresusGuid.ToLowerInvariant();
            // Valid GUID text is normalised, so "3F2504E0-4F89-11D3-9A0C-0305E82C3301" becomes
            // "3f2504e04f8911d39a0c0305e82c3301"; any other text is only lowercased.
            if (Guid.TryParse(cresusGuid, out var g1))
            {
                guidToFind = g1.ToString("N").ToLowerInvariant();
            }

            FolderInfo folder = null;
            MandateInfo mandate = null;
            foreach (var m in mandates)
            {
                // `ParseFolderId` throws `FormatException` for a folder id that is not a GUID,
                // which ends the whole search; the first matching mandate wins.
                var directories = m.Shared.Folders.Where(f => String.Equals(ParseFolderId(f.Id),guidToFind));
                if (directories.Any())
                {
                    mandate = m;
                    folder = directories.FirstOrDefault();
                    break;
                }
            }

            if (folder==null)
            {
                return null;
            }
            var path = folder.Path;

            // The expected path is passed twice, because it also serves as the probe for whether
            // the file system is case-sensitive.
            if (!AreSameDirectory(path, cresusDirectory, path))
            {
                throw new SyncException("Correct GUID, wrong path : Expected " + path + " get " + cresusDirectory, ErrorCode.WrongPath);
            }
            // The file name is compared with `folder.FullName` ignoring case; a mismatch throws
            // the same `WrongPath` error as a wrong directory.
            if (!string.IsNullOrEmpty(cresusFileName) && !String.Equals(folder.FullName,cresusFileName, StringComparison.InvariantCultureIgnoreCase ))
            {
                throw new SyncException("Correct GUID, wrong path : Expected " + path + " get " + cresusDirectory, ErrorCode.WrongPath);
            }
            // `guidToFind` becomes the mandate's `CresusGuid`, which `LocalFilePaths` later
            // matches against machine folder ids.
            return new AmandineMandate(mandate.Shared, mandate.Name, mandate.Description, mandate.Id, guidToFind);
        }

        private static string ParseFolderId(string folderId)
        {
            return Guid.Parse(folderId).ToString("N").ToLowerInvariant();
        }

        public static async Task<IEnumerable<MandateInfo>> GetMandateConfigurations(IMandateStorage currentStorage = null)
        {
            var fileSystem = new FileSystem();
            var storage = currentStorage ?? new MandateStorage(fileSystem);

            var mandates = await new Mandatheque_API(storage, fileSystem).GetAllMandates();
            return mandates;
        }

        public static async Task<bool> IsGestionPE(string cresusDirectory)
        {
            var f = new FileSystem();
            return await Identifier.IsGestionPE(cresusDirectory, f);
        }

        /// <summary>
        /// Case sensitivity is probed only when `directoryForTest` exists; otherwise the comparison
        /// ignores case. No path normalisation is done, so "C:\Data\" differs from "C:\Data", while
        /// "C:\Data" equals "c:\data" on a case-insensitive system.
        /// </summary>
        private static bool AreSameDirectory(string directoryA, string directoryB,string directoryForTest)
        {
            var isCaseSensitive = false;
            if (Directory.Exists(directoryForTest))
            {

                isCaseSensitive = PathComparer.IsFileSystemCaseSensitive(directoryForTest, true);
            }

            if (isCaseSensitive)
            {
                return directoryA.Equals(directoryB, StringComparison.Ordinal);
            }

            return string.Equals(directoryA, directoryB, StringComparison.OrdinalIgnoreCase);
        }
        
        
        /// <summary>
        /// The extension test is case-sensitive, so ".CRP" is returned unchanged. For ".crp" the
        /// sibling ".cre" is tried before ".nmc", and if neither exists an `Exception` is thrown.
        /// </summary>
        private static string GetMainFile(string cresusFilePath)
        {
            var f = new FileSystem();
            if (Path.GetExtension(cresusFilePath) != ".crp")
            {
                return cresusFilePath;
            }

            var testCre=Path.ChangeExtension(cresusFilePath,".cre");
            if (f.FileExists(testCre))
            {
                return testCre;
            }
            var testNmc=Path.ChangeExtension(cresusFilePath,".nmc");
            if (f.FileExists(testNmc))
            {
                return testNmc;
            }
            throw new Exception("Main file not found");
        }
    }
}
