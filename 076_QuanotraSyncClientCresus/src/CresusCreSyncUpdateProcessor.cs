/*
 * Collects one "#BACKUP" line for each linked file in every machine's Fac, Salx and Crb folders,
 * and hands these lines to EcxManager to produce the Cre exchange file. Folders of any other
 * processor type add nothing. UpdateFile walks machines, then folders, then files. For each file
 * it asks GetEcxInfo for the entry key and short name, then files the line into one of three maps
 * by processor type. GetEcxInfo decides how the file's path is written: under the mandate's
 * internal exchange folder, or relative to the Cre folder when the source folder is detached.
 */
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Processors;
using Quanotra.Sync.Client.Cresus.Processors.Model;
using Quanotra.Sync.Client.ExchangeFiles;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile;
using Quanotra.Sync.Storage;
using System;
using System.Collections.Generic;
using EcxInfo = Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile.EcxInfo;
using Quanotra.Utility;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Sync.Client.Cresus
{
    /// <summary>
    /// Builds the shared exchange file for a Cre folder from every linked file of every machine
    /// in the shared settings, grouped by the processor type of the folder that holds the file.
    /// </summary>
    public class CresusCreSyncUpdateProcessor : IUpdateProcessor
    {
        public void UpdateFile(SharedInfo shared, FolderInfo info, string mandateId, IFileSystem fileSystem)
        {
            // Keyed by EcxInfo, so an entry whose key equals an earlier one replaces it. valueF
            // takes Crb lines, valueFS takes Salx lines and valueFB takes Fac lines.
            var valueF = new Dictionary<EcxInfo, string>();
            var valueFS = new Dictionary<EcxInfo, string>();
            var valueFB = new Dictionary<EcxInfo, string>();

            // Read once, so every entry built in this pass carries the same timestamp; the
            // EcxManager call below reads the clock again separately.
            var now = DateTime.Now;
            foreach (var mace in shared.Machines)
            {
                foreach (var folder in mace.Folders)
                {
                    foreach (var file in folder.Files)
                    {
                        var fileCode = file.Code;
                        switch (folder.ProcessorType)
                        {
                            case ProcessorType.Fac:
                                {
                                    string shortName;
                                    var ecx = GetEcxInfo(file, fileCode, now, info.Path, folder, mandateId, out shortName);
                                    // The line is "#BACKUP", a tab, a space, the short name, then
                                    // a fixed pipe-separated list of patterns; only the short name
                                    // varies per file.
                                    string valueFB1 = "#BACKUP\t " + shortName + "|%1.fac|%1.edb\\%1.fc/i|%1.ecf/n|%1.ecf /n|%1.edb\\%1.dbm|%1.edb\\%1.dbn|%1.edb\\%1.dba|%1.edb\\%1.dbc|%1.edb\\%1.dbf|bvrose.png/n|bvr.png/n|bpr-signatures.bmp/n|logo 2/n|logo pour en-tete/n|portrait/n|ddlsv-l.png/n|ddlsv-d.png/n|grand logo pour en-tete/n|logo pour entête/n";
                                    valueFB[ecx] = valueFB1;
                                    break;
                                }
                            case ProcessorType.Salx:
                                {
                                    string shortName;
                                    var ecx = GetEcxInfo(file, fileCode, now, info.Path, folder, mandateId, out shortName);
                                    string valueFS1 = "#BACKUP\t " + shortName + "|%1.salx|%1.ecs/n";
                                    valueFS[ecx] = valueFS1;
                                    break;
                                }
                            case ProcessorType.Crb:
                                {
                                    string shortName;
                                    var ecx = GetEcxInfo(file, fileCode, now, info.Path, folder, mandateId, out shortName);
                                    string valueF1 = "#BACKUP\t " + shortName + "|%1.crb|%1.ecb/n";
                                    valueF[ecx] = valueF1;
                                    break;
                                }
                        }
                    }
                }
            }

            // The maps are passed in Fac, Salx, Crb order, not the order they were declared in, so
            // keep that order when changing either side.
            new EcxManager(ProcessorType.Cre, info.FileName, info.Path, valueFB, valueFS, valueF, null,
                info.DateRange, 0, DateTime.Now, fileSystem).EcxFile();
        }

        /// <summary>
        /// Returns the entry key and, through fileName, the short form of the file's item name,
        /// which goes into the "#BACKUP" line.
        /// </summary>
        private EcxInfo GetEcxInfo(FileInfo file, long code, DateTime now, string crePath, FolderInfo ecxFolder, string mandateId,
            out string fileName)
        {
            var date = LongShortUtils.ExtractDate(file.ItemName);
            bool attach = false;
            // Default location is CrsyncName\<mandateId>\ExchangeName\<folder Id>\<item name>;
            // Attaching folders and any state other than Detached keep it.
            string path = InternalFolder.CrsyncName + @"\" + mandateId + @"\" + InternalFolder.ExchangeName;
            string nameForEcx = path + @"\" + ecxFolder.Id + @"\" + file.ItemName;

            if (ecxFolder.AttachState == AttachState.Attaching)
            {
                // Attaching keeps the exchange-folder path but marks the entry with the attach
                // flag.
                attach = true;
            }
            else if (ecxFolder.AttachState == AttachState.Detached)
            {
                // A detached folder is referenced where it lives, relative to the Cre folder;
                // an empty relative path means both are the same folder.
                string relativePath = UpdateProcessor.GetRelativePath(crePath, ecxFolder.Path);
                if (string.IsNullOrEmpty(relativePath))
                {
                    nameForEcx = file.ItemName;
                }
                else
                {
                    // Example: if GetRelativePath gives "..\Fac" for the Fac folder, item
                    // "Firm.fac" is written as "..\Fac\Firm.fac".
                    nameForEcx = relativePath + @"\" + file.ItemName;
                }

                // relative path
            }

            var ecx = new EcxInfo(nameForEcx, code, date, now, file.Index, 0,
                file.FileState, attach);
            fileName = LongShortUtils.GetShortName(file.ItemName);
            Trace.WriteLine($"-> Sync.CreUpdateProcessor(linked file {ecx})");
            return ecx;
        }
    }
}
