/*
 * Writes or updates the synthesized ECS exchange file for one salx file, listing the crp entries
 * whose ranges overlap salxRange. It mirrors EcfGenerator: ShortFileWriter supplies the range
 * filter and the entry lines, and performs the whole update of an existing file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using Quanotra.Utility;

namespace Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile
{
    public class EcsGenerator : IEcxGenerator
    {
        private readonly string path;
        private readonly string salxFile;
        private readonly IReadOnlyList<EcxInfo> crpInfo;
        private readonly DateRange salxRange;

        public EcsGenerator(string salxFile, string destinationPath, IReadOnlyList<EcxInfo> crpInfo,DateRange salxRange)
        {
            this.path = destinationPath;
            this.crpInfo = crpInfo;
            this.salxFile = salxFile;
            this.salxRange = salxRange;
        }

        public void GenerateEcx(string salxPath, long uniqueValue, DateTime dateTime)
        {
            // The .ecs name comes from salxPath and is combined with the destination path. A
            // rooted name keeps its own folder.
            var salxName = Path.ChangeExtension(salxPath, ".ecs");

            var pathSal = Path.Combine(path, salxName);

            var crpInRange = ShortFileWriter.GetInRange(crpInfo, salxRange);

            // This is the same layout as the ECF file, with the ECS tag in the header and the salx
            // path and dateTime in the #FILE line.
            var text = new List<string>
            {
                "#FSC	9.6.2	ECS",
                "",
                "#NEXT	0",
                "#VALID	0",
                "",
                $"#FILE	\"{salxPath}\"; {dateTime.Day}/{dateTime.Month}/{dateTime.Year} {dateTime.ToString("HH:mm:ss")}",
                ""};

            text.AddRange(ShortFileWriter.WriteText(salxFile, crpInRange.ToList(), "ecs"));
            text.Add("");
            text.Add(FormattableString.Invariant($"#UNIQUE\t{uniqueValue}"));
            text.Add("");
            text.Add("#SORT\t 0; 0; 0");
            // The backup list starts with salxFile, followed by the fixed patterns for this file
            // kind.
            text.Add($"#BACKUP\t {salxFile}|%1.salx|%1.ecs/n");
            text.Add("");
            text.Add("#END");


            TextFile.ManageFile(pathSal, text);
        }

        public void UpdateEcx(Stream ecsStream, string ecsPath)
        {
            var crpInRange = ShortFileWriter.GetInRange(crpInfo, salxRange);
            ShortFileWriter.UpdateEcx(ecsStream, ecsPath, salxFile, crpInRange, "ecs");
        }
    }
}
