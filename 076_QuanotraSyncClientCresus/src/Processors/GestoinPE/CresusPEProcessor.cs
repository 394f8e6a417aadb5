/*
 * Scans the directory that holds a given main file and rebuilds the exchange data for each
 * accounting (.cre), salary (.salx) and billing (.fac) file it finds there. Sync splits the
 * directory listing into main files and exchange files by extension, then sends each main file to
 * the matching update method. Each update method gathers the related exchange files and builds an
 * EcxManager, and EcxFile does the writing. UpdateSalaires and UpdateFacturation share
 * GetCrpInfos, which reads every .crp file's period and pairs it with the long-named exchange
 * files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Extractor;
using Quanotra.Sync.Client.ExchangeFiles;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile;
using Quanotra.Sync.Client.Exception;
using Quanotra.Utility;
using Quanotra.Utility.IO.Model.FileSystem;
using Quanotra.Utility.IO.Platform.Win32;

namespace Quanotra.Sync.Client.Cresus.Processors.GestoinPE
{
    public class CresusPEProcessor
    {
        public IFileSystem FileSystem { get; }

        /// <summary>
        /// This is only used to find the directory to scan; the main files themselves come from the
        /// listing.
        /// </summary>
        private string CresusPath;

        private readonly List<string> mainExtensions = new List<string>() { ".salx", ".fac", ".cre", ".crb" };
        private readonly List<string> exchangeExtensions = new List<string>() { ".crp", ".ecs", ".ecf", ".ecb" };

        public CresusPEProcessor(string cresusPath)
        {
            CresusPath = cresusPath;
            // Without an injected file system, a Win32 FileSystem is created; it is passed to each
            // EcxManager.
            FileSystem = new FileSystem();
        }

        public CresusPEProcessor(string cresusPath, IFileSystem fileSystem)
        {
            CresusPath = cresusPath;
            FileSystem = fileSystem;
        }

        public async Task Sync()
        {
            // The listing uses System.IO directly, not the FileSystem property. The extension
            // matches below are case-sensitive, so ".FAC" would not match.
            var allFiles = Directory.GetFiles(Path.GetDirectoryName(CresusPath));
            var mainFiles = allFiles.Where(f => mainExtensions.Contains(Path.GetExtension(f)));
            // This query is lazy, so every update method that enumerates it filters the same
            // listing again.
            var exchangeFiles = allFiles.Where(f => exchangeExtensions.Contains(Path.GetExtension(f)));

            foreach (var mainFile in mainFiles)
            {
                // Only .cre, .salx and .fac have a case; any other main file falls through and is
                // skipped.
                switch (Path.GetExtension(mainFile))
                {
                    case ".cre":
                        UpdateCompta(exchangeFiles, mainFile);
                        break;
                    case ".salx":
                        await UpdateSalaires(exchangeFiles, mainFile);
                        break;
                    case ".fac":
                        UpdateFacturation(exchangeFiles, mainFile);
                        break;
                }
            }
        }

        private void UpdateCompta(IEnumerable<string> exchangeFiles, string mainFile)
        {
            var ecfs = new Dictionary<EcxInfo, string>();
            var ecbs = new Dictionary<EcxInfo, string>();
            var ecss = new Dictionary<EcxInfo, string>();

            // One timestamp is taken before the loop, so every EcxInfo built in this call carries
            // the same time.
            var now = DateTime.Now;
            var mainDirectory = Path.GetDirectoryName(mainFile);

            foreach (var exchangeFile in exchangeFiles)
            {
                if (Path.GetExtension(exchangeFile) == ".crp") continue;
                // Only long-named exchange files are turned into entries; short-named files are
                // skipped.
                if (!exchangeFile.IsLongFile()) continue;

                long code = 0;
                int index = 0;

                FileInfoBuilder.GetCodeAndIndex(exchangeFile, out code, out index);
                // The short name becomes the first field of each #BACKUP instruction line built
                // below.
                var shortName = LongShortUtils.GetShortName(Path.GetFileName(exchangeFile));

                switch (Path.GetExtension(exchangeFile))
                {
                    case ".ecf":
                        var ecfInfo = this.GetEcxInfo(exchangeFile, mainDirectory, code, index, now);
                        var ecfInstruments =
                            $"#BACKUP\t {shortName}|%1.fac|%1.edb\\%1.fc/i|%1.ecf/n|%1.ecf /n|%1.edb\\%1.dbm|%1.edb\\%1.dbn|%1.edb\\%1.dba|%1.edb\\%1.dbc|%1.edb\\%1.dbf|bvrose.png/n|bvr.png/n|bpr-signatures.bmp/n|logo 2/n|logo pour en-tete/n|portrait/n|ddlsv-l.png/n|ddlsv-d.png/n|grand logo pour en-tete/n|logo pour entête/n";
                        // The dictionaries are keyed by EcxInfo, so an entry equal to an earlier
                        // one replaces that entry's instruction line.
                        ecfs[ecfInfo] = ecfInstruments;
                        break;
                    case ".ecs":
                        var ecsInfo = this.GetEcxInfo(exchangeFile, mainDirectory, code, index, now);
                        var ecsInstruments =
                            $"#BACKUP\t {shortName}|%1.salx|%1.ecs/n";
                        ecss[ecsInfo] = ecsInstruments;
                        break;
                    case ".ecb":
                        var ecbInfo = this.GetEcxInfo(exchangeFile, mainDirectory, code, index, now);
                        var ecbInstruments =
                            $"#BACKUP\t {shortName}|%1.crb|%1.ecb/n";
                        ecbs[ecbInfo] = ecbInstruments;
                        break;
                }
            }

            string mainName = Path.GetFileNameWithoutExtension(mainFile);

            DateRange period = default;
            string? _ = default;

            try
            {
                // The period comes from the .crp file whose name without extension equals the main
                // file's; if none exists, FirstOrDefault passes null.
                ComptaFileReader.ExtractSetupInformation(exchangeFiles.Where(f => Path.GetExtension(f) == ".crp" && Path.GetFileNameWithoutExtension(f) == mainName).FirstOrDefault(), out period, out _);
                
                // The Cre manager gets the three instruction dictionaries but no crp list, with 0
                // as its unique value.
                var ecxManager = new EcxManager(
                    ProcessorType.Cre,
                    mainName,
                    mainDirectory,
                    ecfs,
                    ecss,
                    ecbs,
                    null,
                    period,
                    0,
                    DateTime.Now,
                    this.FileSystem);

                ecxManager.EcxFile();

            }
            catch (SyncException)
            {
            }

        }

        /// <summary>
        /// The period comes from the date embedded in the file name, and every entry is marked
        /// Nominal with the timestamp of this run.
        /// </summary>
        private EcxInfo GetEcxInfo(string exchangeFile, string mainDirectory, long code, int index, DateTime now)
        {
            string fileName = Path.GetFileName(exchangeFile);
            // ExtractDate reads the period from the file name.
            var period = fileName.ExtractDate();

            var ecxInfo = new EcxInfo(fileName, code, period, now, index, 0, FileStatus.Nominal, false);

            // The trace line shows which linked file was found for each exchange file.
            Trace.WriteLine(
                $"-> Sync.CreUpdateProcessor(linked file {ecxInfo})");
            return ecxInfo;
        }

        private async Task UpdateSalaires(IEnumerable<string> exchangeFiles, string mainFile)
        {
            var extractor = await CresusExtractor.Create(mainFile).ConfigureAwait(false);
            // Unlike billing, the salary period is derived from the year read out of the main
            // file.
            var period = DateRange.GenerateDate(extractor.Year);

            var mainName = Path.GetFileNameWithoutExtension(mainFile);
            // Only .ecs files with long names that fit the main file's name are linked; the .crp
            // files below are not filtered by name.
            var longFiles = exchangeFiles.Where(f => Path.GetExtension(f) == ".ecs" && f.IsLongFile() && LongShortUtils.IsCompatibleLongName(f, mainName));
            var crpFiles = exchangeFiles.Where(f => Path.GetExtension(f) == ".crp");


            var crpInfos = GetCrpInfos(longFiles, crpFiles, out var uniqueValue, out var dateTime);

            var mainDirectory = Path.GetDirectoryName(mainFile);
            var ecxManager = new EcxManager(
                ProcessorType.Salx,
                mainName,
                mainDirectory,
                null,
                null,
                null,
                crpInfos,
                period,
                uniqueValue,
                dateTime,
                this.FileSystem);

            ecxManager.EcxFile();
        }

        private void UpdateFacturation(IEnumerable<string> exchangeFiles, string mainFile)
        {
            // The billing period stays at a new, empty DateRange; nothing in this method fills it.
            DateRange period = new DateRange();
            string mainName = Path.GetFileNameWithoutExtension(mainFile);
            // This filter is the same as the salary one, but it matches .ecf files instead.
            var longFiles = exchangeFiles.Where(f => Path.GetExtension(f) == ".ecf" && f.IsLongFile() && LongShortUtils.IsCompatibleLongName(f, mainName));
            var crpFiles = exchangeFiles.Where(f => Path.GetExtension(f) == ".crp");

            var crpInfos = GetCrpInfos(longFiles, crpFiles, out var uniqueValue, out var dateTime);
            var mainDirectory = Path.GetDirectoryName(mainFile);
            var ecxManager = new EcxManager(
                ProcessorType.Fac,
                mainName,
                mainDirectory,
                null,
                null,
                null,
                crpInfos,
                period,
                uniqueValue,
                dateTime,
                this.FileSystem);

            ecxManager.EcxFile();
        }

        public List<EcxInfo> GetCrpInfos(IEnumerable<string> longFiles, IEnumerable<string> crpFiles, out long uniqueValue, out DateTime dateTime)
        {
            // ExtractLongInfos returns a pair of a time and a number, and both are handed back
            // through the out parameters.
            var extractedLongInfos = UpdateProcessor.ExtractLongInfos(longFiles);
            dateTime = extractedLongInfos.Item1;
            uniqueValue = extractedLongInfos.Item2;

            var crpExchanges = new List<(string CrpPath,
                DateRange Period,
                string CreFilename,
                FolderInfo CreFolder,
                FolderInfo CrbFolder,
                string? Error)>();

            // period and the discard are overwritten by each ExtractSetupInformation call inside
            // the loop.
            DateRange period = default;
            string? _ = default;

            foreach (string crpFile in crpFiles)
            {
                ComptaFileReader.ExtractSetupInformation(crpFile, out period, out _);
                // The .cre name is derived from the .crp path, for example "C:\\data\\Firm.crp"
                // gives "Firm.cre".
                string creName = Path.GetFileName(Path.ChangeExtension(crpFile, ".cre"));
                // These entries carry only the path, the period and the .cre name; both folder
                // infos are defaults and the error is null.
                crpExchanges.Add((crpFile,
                    period,
                    creName,
                    default(FolderInfo),
                    default(FolderInfo),
                    null));
            }

            // Each long file path is mapped to the date taken from its file name, and that map is
            // combined with the .crp entries.
            return UpdateProcessor.GetAllCrpInfos(longFiles.ToDictionary(l => l, l => LongShortUtils.ExtractDate(Path.GetFileName(l))),
                crpExchanges,
                true);
        }
    }
}
