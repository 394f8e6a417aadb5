/*
 * Writes or updates the synthesized ECF exchange file for one fac file, listing the crp entries
 * whose ranges overlap facRange. GenerateEcx assembles the full text itself and relies on
 * ShortFileWriter for the range filter and the entry lines. UpdateEcx passes the existing stream
 * to ShortFileWriter.UpdateEcx with the same filtered entries.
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
    public class EcfGenerator : IEcxGenerator
    {
        private readonly string path;
        private readonly string facFile;
        private readonly IReadOnlyList<EcxInfo> crpInfo;
        private readonly DateRange facRange;

        public EcfGenerator(string facFile, string destinationPath, IReadOnlyList<EcxInfo> crpInfo, DateRange facRange)
        {
            path = destinationPath;
            this.crpInfo = crpInfo;
            this.facFile = facFile;
            this.facRange = facRange;
        }

        public void GenerateEcx(string facPath, long uniqueValue, DateTime dateTime)
        {
            // The target is facPath with its extension switched to .ecf, placed under the
            // destination path unless the name is already rooted.
            var facName = Path.ChangeExtension(facPath, ".ecf");
            
            var pathFac = Path.Combine(path, facName);

            var crpInRange = ShortFileWriter.GetInRange(crpInfo, facRange);
            
            // The layout is the header, #NEXT and #VALID set to 0, then the #FILE line with the
            // quoted fac path and dateTime as day/month/year HH:mm:ss. The entry lines follow.
            var text = new List<string>
            {
                "#FSC	9.6.2	ECF",
                "",
                "#NEXT	0",
                "#VALID	0",
                "",
                $"#FILE	\"{facPath}\"; {dateTime.Day}/{dateTime.Month}/{dateTime.Year} {dateTime.ToString("HH:mm:ss")}",
                ""};

            text.AddRange(ShortFileWriter.WriteText(facFile, crpInRange.ToList(), "ecf"));
            text.Add("");
            // FormattableString.Invariant keeps uniqueValue free of culture-specific formatting.
            // The #BACKUP line further down starts with facFile, followed by a fixed pattern list.
            text.Add(FormattableString.Invariant($"#UNIQUE\t{uniqueValue}"));
            text.Add("");
            text.Add("#SORT	 0;0;0");
            text.Add($"#BACKUP\t {facFile}|%1.fac|%1.edb\\%1.fc/i|%1.ecf/n|%1.ecf /n|%1.edb\\%1.dbm|%1.edb\\%1.dbn|%1.edb\\%1.dba|%1.edb\\%1.dbc|%1.edb\\%1.dbf|bvrose.png/n|bvr.png/n|bpr-signatures.bmp/n|logo 2/n|logo pour en-tete/n|portrait/n|ddlsv-l.png/n|ddlsv-d.png/n|grand logo pour en-tete/n|logo pour entête/n");
            text.Add("");
            text.Add("#END");

            TextFile.ManageFile(pathFac, text);
        }

        public void UpdateEcx(Stream ecfStream, string ecfPath)
        {
            var crpInRange = ShortFileWriter.GetInRange(crpInfo, facRange);
            ShortFileWriter.UpdateEcx(ecfStream, ecfPath, facFile, crpInRange, "ecf");
        }
    }
}
