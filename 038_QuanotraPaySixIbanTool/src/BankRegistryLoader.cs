/*
 * Reads the registry's data files under Setup.GetDataPath() concurrently and combines them into
 * one BankRegistry, which is cached for later calls. The data comprises the bank master file, the
 * IID remapping list, the PC list and the numbered ISO JSON files. Text files are read as
 * ISO-8859-1, and lines whose parser returns null are discarded. Each loader runs its blocking
 * file reading inside Task.Run and materializes the result with ToList, so parsing finishes inside
 * that task.
 */
namespace Quanotra.Pay.SixIbanTool
{
    using System;
    using System.Linq;

    using System.IO;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using System.Text;
    using System.Text.RegularExpressions;

    public static class BankRegistryLoader
    {

        /// <summary>
        /// Set by the first successful Load and never cleared, so later changes to the data files
        /// are not seen within the process.
        /// </summary>
        private static BankRegistry cache;

        public static async Task<BankRegistry> Load()
        {
            if (cache == null)
            {
                var bankEntriesTask = LoadBankEntries();
                var isoEntriesTask = LoadIsoInfoEntries();
                var bankPCEntriesTask = LoadBankPCEntries();
                var bankRemappingsTask = LoadBankRemappings();

                // If any loader fails, its exception surfaces here before cache is assigned, so
                // the next call retries the whole load.
                await Task.WhenAll(
                                    bankEntriesTask,
                                    isoEntriesTask,
                                    bankPCEntriesTask,
                                    bankRemappingsTask)
                                    .ConfigureAwait(false);

                // All four tasks have completed at this point, so these awaits only unwrap their
                // results.
                var bankEntries = await bankEntriesTask;
                var isoEntries = await isoEntriesTask;
                var bankPCEntries = await bankPCEntriesTask;
                var bankRemappings = await bankRemappingsTask;

                cache = new BankRegistry(
                                         bankEntries,
                                         isoEntries,
                                         bankPCEntries,
                                         bankRemappings);
            }
            return cache;
        }

        //Note : LoadBankEntries sert à récupérer les informations du fichier bcbankenstamm.txt.
        private static async Task<IEnumerable<BankEntry>> LoadBankEntries()
        {
           var path = Path.Combine(Setup.GetDataPath(), "bcbankenstamm.txt");
           // BankRegistryParser returns null for rows whose location starts with "+", and those
           // rows are filtered out.
           return await Task.Run(() => File.ReadAllLines(path, Encoding.GetEncoding("ISO-8859-1")).Select(line => BankRegistryParser.Parse(line)).Where(bank => bank != null).ToList()).ConfigureAwait(false);
        }


        //Note : LoadBankRemappings sert à récupérer les informations du fichier pc-bank-list.txt
        private static async Task<IEnumerable<BankRemapping>> LoadBankRemappings()
        {
           // Load PC-bank-list.txt that can override some IIDs
           var path = Path.Combine(Setup.GetDataPath(), "pc-bank-list.txt");
           // BankRemapping.Parse returns null for lines with fewer than three fields or an empty
           // first or second field.
           return await Task.Run(() => File.ReadAllLines(path, Encoding.GetEncoding("ISO-8859-1")).Select(line => BankRemapping.Parse(line)).Where(mapping => mapping != null).ToList()).ConfigureAwait(false); ;
        }

        /// <summary>
        /// For example, "v12.json" yields version 12, and other file names in the folder are
        /// ignored.
        /// </summary>
        private static Regex IsoInformationFileNamePattern = new Regex(@"^v([0-9]+)\.json$");

        /// <summary>
        /// Gives the deserializer the IsoInformationConverter for each IsoInformation element.
        /// </summary>
        private static Newtonsoft.Json.JsonSerializerSettings IsoInformationSerializationSettings =new Newtonsoft.Json.JsonSerializerSettings
        {
            Converters = new List<Newtonsoft.Json.JsonConverter> { new IsoInformationConverter() }
        };


        //Note : LoadIsoInfoEntries sert à récupérer les informations des fichiers (plusieurs formats et versions) qui sont dans le dossier iso-information.
        private static async Task<Dictionary<int, IEnumerable<IsoInformation>>> LoadIsoInfoEntries()
        {
            var entriesDict = new Dictionary<int, IEnumerable<IsoInformation>>();
            var folderPath = Path.Combine(Setup.GetDataPath(), "iso-information");
            // Non-matching names map to -1, which the filter below removes.
            var availableVersions = Directory.EnumerateFiles(folderPath)
                                             .Select(filePath =>
                                                     {
                                                         var fileName = Path.GetFileName(filePath);
                                                         var match = IsoInformationFileNamePattern.Match(fileName);
                                                         // Two groups means the whole match plus the captured
                                                         // number.
                                                         if (match.Success && match.Groups.Count == 2)
                                                         {
                                                             return int.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                                                         }
                                                         return (-1);
                                                     })
                                             .Where(version => version > -1)
                                             .ToList();

            foreach (var version in availableVersions)
            {
                // Versions are loaded one after another. Names such as "v1.json" and "v01.json"
                // both parse to 1, and adding the second throws. The file is reopened by its
                // canonical name "v1.json" in either case.
                entriesDict.Add (version, await Task.Run (() => Newtonsoft.Json.JsonConvert.DeserializeObject<IEnumerable<IsoInformation>>(File.ReadAllText(Path.Combine (folderPath, $"v{version}.json"), Encoding.GetEncoding ("ISO-8859-1")), IsoInformationSerializationSettings))
                                                              .ConfigureAwait (false));
            }

            // This is empty when the folder has no matching files. GetAvailableFormatVersion then
            // calls Max on no keys, which throws.
            return entriesDict;
        }


        //Note : LoadBankPCEntries sert à récupérer les informations du fichier pcesr.txt
        private static async Task<IEnumerable<BankPCEntry>> LoadBankPCEntries()
        {
           var path = Path.Combine(Setup.GetDataPath(), "pcesr.txt");
           // Trailing whitespace is removed before FromRaw applies its minimum-length check.
           return await Task.Run(() => File.ReadAllLines(path, Encoding.GetEncoding("ISO-8859-1")).Select(line => BankPCEntry.FromRaw(line.TrimEnd())).Where(entry => entry != null).ToList()).ConfigureAwait(false);
        }
    }
}
