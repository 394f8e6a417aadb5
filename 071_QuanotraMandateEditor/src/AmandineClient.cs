/*
 * Resolves local data files to mandate configurations stored as JSON files in the catalog folder
 * of LocalStore.Current. GetFileGuid reads a file's software id through CresusExtractor, and for a
 * .crp file it first switches to the sibling .cre or .nmc file. GetLinkedFiles lists the files
 * named in the short exchange file that sits next to a main file. FindMandate loads every catalog
 * configuration through GetMandateConfigurations and returns an AmandineMandate for the first
 * configuration whose shared folders contain the requested GUID, after checking the directory and
 * the file name; a directory holding a matching pe.ini skips that search. All methods are static
 * and keep no state between calls.
 */
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Mandate.Store;
using Quanotra.Sync.Client.Cresus.Extractor;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile;
using Quanotra.Sync.Client.Exception;
using Quanotra.Sync.Common;
using Quanotra.Sync.Storage;
using Quanotra.Utility;
using Quanotra.Utility.IO.Platform.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Quanotra.Mandate.Editor
{
    public class AmandineClient
    {
        /// <summary>
        /// Both a missing file and a SyncException from CresusExtractor surface as a plain
        /// Exception; the id string is parsed with format "N", so it must be 32 hex digits with no
        /// hyphens.
        /// </summary>
        public static Guid GetFileGuid(string path)
        {
            if (!File.Exists(path))
            {
                throw new Exception("File " + path + " not found");
            }

            var mainFile = path;

            // The extension check is case-sensitive; .crp is never read directly, .cre is tried
            // first and then .nmc, and if neither exists the "Main file not found" error from the
            // second lookup propagates.
            if (Path.GetExtension(path) == ".crp")
            {
                try
                {
                    mainFile = SearchFileWithDifferentExtension(path, ".cre");
                }
                catch (Exception)
                {
                    mainFile = SearchFileWithDifferentExtension(path, ".nmc");
                }
            }

            try
            {
                return Guid.ParseExact(CresusExtractor.GetSoftwareId(mainFile), "N");
            }
            catch (SyncException e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Maps the main file's extension to its short file (.salx to .ecs, .fac to .ecf, .cre or
        /// .nmc to .ecc); any other extension throws, and a missing short file yields an empty
        /// list.
        /// </summary>
        public static IEnumerable<string> GetLinkedFiles(string cresusPath)
        {
            var extension = Path.GetExtension(cresusPath);

            var shortExtension = string.Empty;
            var ecc = false;
            switch (extension)
            {
                case ".salx":
                    shortExtension = ".ecs";
                    break;

                case ".fac":
                    shortExtension = ".ecf";
                    break;

                case ".cre":
                case ".nmc":
                    shortExtension = ".ecc";
                    ecc = true;
                    break;

                default:
                    throw new Exception("File extension " + extension + " doesn't have short files");
            }

            var shortFilePath = Path.ChangeExtension(cresusPath, shortExtension);

            var paths = new List<string>();

            if (!File.Exists(shortFilePath))
            {
                return paths;
            }

            // An .ecc file is parsed by EccGenerator, and names come from its Ecf, Ecs and Ecb
            // tables in that order, with no filtering and no separator conversion.
            if (ecc)
            {
                var ecCompiler = new EccGenerator();
                var content = TextFile.ReadAllLines(shortFilePath);

                ecCompiler.ReadArgumentsFromEcc(content);
                paths.AddRange(ecCompiler.EcfInfo.Keys.Select(k => k.FileName));
                paths.AddRange(ecCompiler.EcsInfo.Keys.Select(k => k.FileName));
                paths.AddRange(ecCompiler.EcbInfo.Keys.Select(k => k.FileName));

                return paths;
            }

            var ecxInfos = ShortFileReader.ExtractCrps(TextFile.ReadAllLines(shortFilePath));

            var finalEcx = ecxInfos;
            // A short file with exactly one entry keeps it unfiltered; with zero or several
            // entries, those with code 1000000000 or named test.cre (case-insensitive) are
            // dropped.
            if (ecxInfos.Count() != 1)
            {
                finalEcx = ecxInfos.Where(ei => ei.Code != 1000000000 && ei.FileName.ToLowerInvariant() != "test.cre").ToList();
            }

            paths = finalEcx.Select(e => e.FileName).ToList();

            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                paths = paths.Select(e => e.Replace("\\", "/")).ToList();
            }

            return paths;
        }

        /// <summary>
        /// Expects the file to be named with the Guid's default hyphenated lowercase form plus
        /// .json; a missing file throws before any Task is returned.
        /// </summary>
        public static Task<ConfigurationInfo> GetMandateInfo(Guid mandateId)
        {
            string fileName;
            fileName = mandateId.ToString() + ".json";

            var configPath = Path.Combine(LocalStore.Current.CatalogFolder, fileName);
            if (!File.Exists(configPath))
            {
                throw new Exception(string.Format("Mandate {0} not found", mandateId));
            }

            return new SettingsStore(configPath).Load();
        }

        public static Task<IAmandineMandateInfo> FindMandate(string cresusGuid, string cresusDirectory)
        {
            return FindMandate(cresusGuid, cresusDirectory, null);
        }

        public static async Task<IAmandineMandateInfo> FindMandate(string cresusGuid, string cresusDirectory, string cresusFileName)
        {
            if (IsGestionPE(cresusDirectory))
            {
                return new AmandineMandate(PrivateKeys.GestionPEId, cresusDirectory);
            }

            var mandates = await GetMandateConfigurations();

            var guidToFind = cresusGuid.ToLowerInvariant();
            // A parsable value is normalised to 32 lowercase hex digits, the same form
            // ParseFolderId gives folder ids, e.g. 3F2504E0-4F89-11D3-9A0C-0305E82C3301 becomes
            // 3f2504e04f8911d39a0c0305e82c3301; anything else is only lowercased.
            if (Guid.TryParse(cresusGuid, out var parsedGuid))
            {
                guidToFind = parsedGuid.ToString("N").ToLowerInvariant();
            }

            FolderInfo foundFolder = null;
            ConfigurationInfo foundConfig = null;
            // The first configuration in load order with a matching folder wins; a folder id that
            // is not a GUID makes ParseFolderId throw and aborts the search.
            foreach (var mandate in mandates)
            {
                var folders = mandate.Shared.Folders.Where(f => string.Equals(ParseFolderId(f.Id), guidToFind));
                if (folders.Any())
                {
                    foundConfig = mandate;
                    foundFolder = folders.FirstOrDefault();
                    break;
                }
            }

            if (foundFolder == null)
            {
                throw new SyncException("GUID " + guidToFind + " not present in any mandate", ErrorCode.InternalError);
            }

            var syncPath = foundFolder.Path;
            // A GUID match is not enough: the folder's path must resolve to the same directory as
            // cresusDirectory, and a given file name must equal FullName exactly (case-sensitive).
            if (!FileAndDirectory.AreSameDirectory(syncPath, cresusDirectory, syncPath))
            {
                throw new SyncException("Correct GUID, wrong path : Expected " + syncPath + " get " + cresusDirectory, ErrorCode.InternalError);
            }

            if (!string.IsNullOrEmpty(cresusFileName) && !string.Equals(foundFolder.FullName, cresusFileName))
            {
                throw new SyncException("Correct GUID, wrong path : Expected " + syncPath + " get " + cresusDirectory, ErrorCode.InternalError);
            }

            return new AmandineMandate(foundConfig.Shared, foundConfig.Name, foundConfig.Description, foundConfig.Id, guidToFind);
        }

        private static string ParseFolderId(string folderId)
        {
            return Guid.Parse(folderId).ToString("N").ToLowerInvariant();
        }

        /// <summary>
        /// Loads each *.json directly inside the catalog folder one after another; a failing load
        /// propagates and no partial list is returned.
        /// </summary>
        public static async Task<List<ConfigurationInfo>> GetMandateConfigurations()
        {
            var config = LocalStore.Current;
            var fs = new FileSystem();
            var mandates = new List<ConfigurationInfo>();
            var files = fs.GetFiles(config.CatalogFolder, "*.json", SearchOption.TopDirectoryOnly).Select(f => f.Normalize());

            foreach (var f in files)
            {
                var storage = new SettingsStore(Path.Combine(config.CatalogFolder, f));
                mandates.Add(await storage.Load());
            }

            return mandates;
        }

        /// <summary>
        /// True only when the directory holds a file named exactly pe.ini whose text starts with
        /// the header IsValidPeIni checks; a missing directory makes Directory.GetFiles throw.
        /// </summary>
        public static bool IsGestionPE(string cresusDirectory)
        {
            if (Directory.GetFiles(cresusDirectory)
                .Where(f => Path.GetFileName(f) == "pe.ini" && IsValidPeIni(f)).Any())
            {
                return true;
            }

            return false;
        }

        private static bool IsValidPeIni(string iniPath)
        {
            if (TextFile.ReadAllText(iniPath).StartsWith("// Generated automatically by GestionPE"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// GetFileGuid depends on this throw to fall back from .cre to .nmc.
        /// </summary>
        private static string SearchFileWithDifferentExtension(string path, string extension)
        {
            var newFile = Path.ChangeExtension(path, extension);
            if (!File.Exists(newFile))
            {
                throw new Exception("Main file not found");
            }

            return newFile;
        }
    }
}
