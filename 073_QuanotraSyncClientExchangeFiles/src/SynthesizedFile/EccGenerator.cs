/*
 * Builds and rewrites a synthesized ECC index listing ECF, ECS and ECB entries, each an EcxInfo
 * whose dictionary value is its #BACKUP line or an empty string. GenerateEcx writes a fresh file
 * from the supplied entries whose ranges overlap crpRange. UpdateEcx first parses an existing file
 * with ReadArgumentsFromEcc, which fills the read-back dictionaries and the per-kind highest
 * indexes. It then merges those with the supplied entries through MergeEcxInfo, filters them by
 * range and splices the result back into the original lines. The read state builds up in fields,
 * so an instance keeps whatever earlier reads left in it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using Quanotra.Utility;

namespace Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile
{
    public class EccGenerator : IEcxGenerator
    {
        private readonly string path;
        /// <summary>
        /// Entries supplied by the caller for each kind, with their #BACKUP line or an empty string
        /// as value; they are filtered against crpRange before writing.
        /// </summary>
        private readonly Dictionary<EcxInfo, string> ecfInfo;
        private readonly Dictionary<EcxInfo, string> ecsInfo;
        private readonly Dictionary<EcxInfo, string> ecbInfo;
        /// <summary>
        /// Entries parsed from an existing file by ReadArgumentsFromEcc and exposed through
        /// EcfInfo, EcsInfo and EcbInfo.
        /// </summary>
        private readonly Dictionary<EcxInfo, string> readEcfInfo;
        private readonly Dictionary<EcxInfo, string> readEcsInfo;
        private readonly Dictionary<EcxInfo, string> readEcbInfo;
        private readonly DateRange crpRange;
        /// <summary>
        /// Highest index seen per kind while reading, passed to MergeEcxInfo.Merge. Each starts at
        /// 0 and only grows.
        /// </summary>
        private int maxFacIndex;
        private int maxSalIndex;
        private int maxCrbIndex;

        /// <summary>
        /// Sets up only the read-back dictionaries, for parsing with ReadArgumentsFromEcc. path,
        /// the caller's entries and crpRange stay unset.
        /// </summary>
        public EccGenerator()
        {
            readEcfInfo = new Dictionary<EcxInfo, string>();
            readEcsInfo = new Dictionary<EcxInfo, string>();
            readEcbInfo = new Dictionary<EcxInfo, string>();
        }

        public EccGenerator(string destinationPath, Dictionary<EcxInfo, string> ecfInfo, Dictionary<EcxInfo, string> ecsInfo, Dictionary<EcxInfo, string> ecbInfo, DateRange crpRange)
        {
            this.path = destinationPath;
            this.ecfInfo = ecfInfo;
            this.ecsInfo = ecsInfo;
            this.ecbInfo = ecbInfo;
            this.crpRange = crpRange;

            maxFacIndex = 0;
            maxSalIndex = 0;
            maxCrbIndex = 0;

            readEcfInfo = new Dictionary<EcxInfo, string>();
            readEcsInfo = new Dictionary<EcxInfo, string>();
            readEcbInfo = new Dictionary<EcxInfo, string>();
        }

        public Dictionary<EcxInfo, string> EcfInfo => readEcfInfo;
        public Dictionary<EcxInfo, string> EcsInfo => readEcsInfo;
        public Dictionary<EcxInfo, string> EcbInfo => readEcbInfo;

        public void GenerateEcx(string crpPath, long uniqueValue, DateTime dateTime)
        {
            // Only the extension of crpPath is swapped for .ecc. If the result is rooted,
            // Path.Combine returns it unchanged and path plays no part.
            var crpName = Path.ChangeExtension(crpPath, ".ecc");
            var pathCrp = Path.Combine(path, crpName);

            var ecfInRange = GetInRange(ecfInfo);
            var ecsInRange = GetInRange(ecsInfo);
            var ecbInRange = GetInRange(ecbInfo);

            // The output is the fixed header line, a blank line, the in-range entries of all three
            // kinds in ECF, ECS, ECB order, then #END.
            var text = new List<string>
            {
                "#FSC\t9.6.2\tECC",
                "",
            };
            text.AddRange(WriteText(ecfInRange, ecsInRange, ecbInRange));

            text.Add("#END");

            TextFile.ManageFile(pathCrp, text);

        }

        public void UpdateEcx(Stream eccStream, string eccPath)
        {
            // Reading must come first, because ReadArgumentsFromEcc sets the max indexes that each
            // Merge call receives.
            var readLines = TextFile.ReadAllLines(eccStream);

            ReadArgumentsFromEcc(readLines);

            var mergeEcf = MergeEcxInfo.Merge(readEcfInfo, ecfInfo, maxFacIndex);
            var mergeEcs = MergeEcxInfo.Merge(readEcsInfo, ecsInfo, maxSalIndex);
            var mergeEcb = MergeEcxInfo.Merge(readEcbInfo, ecbInfo, maxCrbIndex);

            var mergeEcfInRange = GetInRange(mergeEcf);
            var mergeEcsInRange = GetInRange(mergeEcs);
            var mergeEcbInRange = GetInRange(mergeEcb);

            var textEcc = new List<string>();
            // hasWritten stays true until the merged block has been emitted. The block is
            // therefore written once, in place of the first #ECF, #ECS, #ECB, #BACKUP or #END
            // line.
            bool hasWritten = true;

            foreach (var text in readLines)
            {
                // All original entry and #BACKUP lines are dropped here, and their content returns
                // through the merged block, whose values carry the #BACKUP lines. Other non-empty
                // lines are copied unchanged, and blank lines disappear.
                if (text.StartsWith("#ECF") || text.StartsWith("#ECS") || text.StartsWith("#ECB") ||
                    text.StartsWith("#BACKUP") || text.StartsWith("#END"))
                {
                    if (hasWritten)
                    {
                        textEcc.AddRange(WriteText(mergeEcfInRange, mergeEcsInRange, mergeEcbInRange));
                        if (text.StartsWith("#END"))
                        {
                            textEcc.Add(text);
                        }

                        hasWritten = false;
                    }
                }
                else if (!string.IsNullOrEmpty(text))
                {
                    textEcc.Add(text);
                }

                // The copy stops at #END, so anything after it in the source is lost.
                if (text.StartsWith("#END"))
                {
                    textEcc.Add(text);
                    break;
                }
            }

           TextFile.ManageFile(eccPath, textEcc);
        }

        public void ReadArgumentsFromEcc(string[] lines, bool verifyIndex = true)
        {
            for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
            {
                var text = lines[lineIndex];

                // The three branches differ only in which dictionary and max index they update.
                // With verifyIndex, an entry whose index is -1 is skipped. Otherwise the next line
                // becomes its value when it starts with #BACKUP, and an empty string is stored
                // when it does not or when the entry is the last line. A later entry with an equal
                // key replaces the earlier value.
                if (text.StartsWith("#ECF"))
                {
                    var ecf = ParseInfo(text);

                    bool toAdd = true;

                    if (verifyIndex)
                    {
                        toAdd = ecf.Index != -1;
                    }

                    if (toAdd)
                    {
                        if (lineIndex + 1 >= lines.Length)
                        {
                            readEcfInfo[ecf] = "";
                        }
                        else if (lines[lineIndex + 1].StartsWith("#BACKUP"))
                        {
                            readEcfInfo[ecf] = lines[lineIndex + 1];
                        }
                        else
                        {
                            readEcfInfo[ecf] = "";
                        }


                        if (ecf.Index > maxFacIndex)
                        {
                            maxFacIndex = ecf.Index;
                        }
                    }
                }

                if (text.StartsWith("#ECS"))
                {
                    var ecs = ParseInfo(text);

                    bool toAdd = true;

                    if (verifyIndex)
                    {
                        toAdd = ecs.Index != -1;
                    }

                    if (toAdd)
                    {
                        if (lineIndex + 1 >= lines.Length)
                        {
                            readEcsInfo[ecs] = "";
                        }
                        else if (lines[lineIndex + 1].StartsWith("#BACKUP"))
                        {
                            readEcsInfo[ecs] = lines[lineIndex + 1];
                        }
                        else
                        {
                            readEcsInfo[ecs] = "";
                        }


                        if (ecs.Index > maxSalIndex)
                        {
                            maxSalIndex = ecs.Index;
                        }
                    }
                }

                if (text.StartsWith("#ECB"))
                {
                    var ecb = ParseInfo(text);

                    bool toAdd = true;

                    if (verifyIndex)
                    {
                        toAdd = ecb.Index != -1;
                    }

                    if (toAdd)
                    {
                        if (lineIndex + 1 >= lines.Length)
                        {
                            readEcbInfo[ecb] = "";
                        }
                        else if (lines[lineIndex + 1].StartsWith("#BACKUP"))
                        {
                            readEcbInfo[ecb] = lines[lineIndex + 1];
                        }
                        else
                        {
                            readEcbInfo[ecb] = "";
                        }

                        if (ecb.Index > maxCrbIndex)
                        {
                            maxCrbIndex = ecb.Index;
                        }
                    }
                }

                // #END ends the scan, so later lines are not read.
                if (text.StartsWith("#END"))
                    break;
            }
        }

        /// <summary>
        /// Yields three lines per entry, lazily as AddRange enumerates them: the header, the stored
        /// value and a blank line. Any status other than Nominal writes 2 in the last field, which
        /// ParseInfo reads back as Remove. Example: index 3, 5 March 2021 14:07:09, file a.fac,
        /// code 12, Nominal gives the tag, a tab, then 3; 5/3/2021 14:07:09; "a.fac"; 12; 0 with a
        /// trailing space.
        /// </summary>
        private IEnumerable<string> WriteText(Dictionary<EcxInfo, string> allEcf, Dictionary<EcxInfo, string> allEcs,
            Dictionary<EcxInfo, string> allEcb)
        {
            foreach (var ecf in allEcf)
            {
                var code = ecf.Key.Code;
                var remove = 0;

                if (ecf.Key.Status != FileStatus.Nominal)
                {
                    remove = 2;
                }

                yield return
                    FormattableString.Invariant($"#ECF\t{ecf.Key.Index}; {ecf.Key.DateTime.Day}/{ecf.Key.DateTime.Month}/{ecf.Key.DateTime.Year} {ecf.Key.DateTime.ToString("HH:mm:ss")}; \"{ecf.Key.FileName}\"; {code}; {remove} ");


                yield return ecf.Value;


                yield return "";
            }

            foreach (var ecs in allEcs)
            {
                var code = ecs.Key.Code;
                var remove = 0;
                if (ecs.Key.Status != FileStatus.Nominal)
                {
                    remove = 2;
                }

                yield return
                    FormattableString.Invariant($"#ECS\t{ecs.Key.Index}; {ecs.Key.DateTime.Day}/{ecs.Key.DateTime.Month}/{ecs.Key.DateTime.Year} {ecs.Key.DateTime.ToString("HH:mm:ss")}; \"{ecs.Key.FileName}\"; {code}; {remove} ");

                yield return ecs.Value;


                yield return "";
            }

            foreach (var ecb in allEcb)
            {
                var code = ecb.Key.Code;
                var remove = 0;
                if (ecb.Key.Status != FileStatus.Nominal)
                {
                    remove = 2;
                }

                yield return
                    FormattableString.Invariant($"#ECB\t{ecb.Key.Index}; {ecb.Key.DateTime.Day}/{ecb.Key.DateTime.Month}/{ecb.Key.DateTime.Year} {ecb.Key.DateTime.ToString("HH:mm:ss")}; \"{ecb.Key.FileName}\"; {code}; {remove} ");

                yield return ecb.Value;


                yield return "";
            }
        }

        /// <summary>
        /// Reverses WriteText. The index follows the tab in the first semicolon field, and the
        /// timestamp is parsed as d/M/yyyy H:m:s. The file name loses its first and last
        /// characters, the quotes, and the code is read as a uint. Status becomes Remove only when
        /// a fifth field exists and is non-zero; for example, the example line from WriteText gives
        /// index 3, name a.fac, code 12 and Nominal. Range stays a default DateRange, and a missing
        /// field or unparsable number throws.
        /// </summary>
        private static EcxInfo ParseInfo(string str)
        {
            var splitString = str.Split(';');

            var index = int.Parse(splitString[0].Split('\t')[1], CultureInfo.InvariantCulture);

            var dateTimeString = splitString[1].Trim();

            var file = splitString[2].Trim();

            var crpCode = uint.Parse(splitString[3], CultureInfo.InvariantCulture);

            var fileStatus = FileStatus.Nominal;
            if (splitString.Length == 5 && int.Parse(splitString[4], CultureInfo.InvariantCulture) != 0)
            {
                fileStatus = FileStatus.Remove;
            }

            return new EcxInfo(file.Substring(1, file.Length - 2), crpCode, new DateRange(), DateTime.ParseExact(dateTimeString, "d/M/yyyy H:m:s", CultureInfo.InvariantCulture),
                index, 0, fileStatus);
        }

        /// <summary>
        /// Returns a new dictionary holding the entries whose Range overlaps crpRange according to
        /// DateRange.Overlap. The input is left unchanged.
        /// </summary>
        private Dictionary<EcxInfo, string> GetInRange(Dictionary<EcxInfo, string> ecxInfo)
        {
            var ecxInRange = new Dictionary<EcxInfo, string>();
            foreach (var ecx in ecxInfo)
            {
                if (DateRange.Overlap(ecx.Key.Range, crpRange))
                {
                    ecxInRange[ecx.Key] = ecx.Value;
                }
            }

            return ecxInRange;
        }
    }
}
