/*
 * Collects the #OUTFILE entries from an exchange file's lines into CrpInfo, each with an empty
 * string as value, and stops at #END.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quanotra.Mandate.Model;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using Quanotra.Utility;

namespace Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile
{
    public class EcxGenerator
    {
        private readonly Dictionary<EcxInfo, string> readCrpInfo;

        public EcxGenerator()
        {
            readCrpInfo = new Dictionary<EcxInfo, string>();
        }

        public Dictionary<EcxInfo, string> CrpInfo => readCrpInfo;

        public void ReadCreArgumentsFromEcx(string[] lines)
        {
            for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
            {
                var text = lines[lineIndex];

                if (text.StartsWith("#OUTFILE"))
                {
                    var ecf = ParseInfo(text);

                    // Entries with a non-zero LockValue, or whose name contains .crsync, are left
                    // out.
                    if (ecf.LockValue != 0 || ecf.FileName.Contains(".crsync"))
                    {
                        continue;
                    }

                    readCrpInfo[ecf] = "";
                }

                if (text.StartsWith("#END"))
                    break;
            }
        }


        /// <summary>
        /// The quoted name is the fourth semicolon field with its quotes stripped. The integer in
        /// the sixth field goes where EccGenerator.ParseInfo passes 0, and -1 goes where it passes
        /// the parsed index; EccGenerator.ReadArgumentsFromEcc skips that value when verifyIndex is
        /// true.
        /// </summary>
        private EcxInfo ParseInfo(string str)
        {
            var splitString = str.Split(';');

            var file = splitString[3].Trim();

            var pos = int.Parse(splitString[5], CultureInfo.InvariantCulture);


            return new EcxInfo(file.Substring(1, file.Length - 2), 0, new Mandate.Model.Date.DateRange(), default(DateTime),
                -1, pos, FileStatus.Nominal);
        }
    }
}
