/*
 * Every sync or setup processor built here gets the SyncEngine passed to the constructor; update
 * processors are built without it. CreateSyncProcessor chooses the direction: the machine that
 * owns the folder gets a source processor, and any other machine gets a target processor.
 */
using System;
using System.Linq;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Processors.Bacchus;
using Quanotra.Sync.Client.Cresus.Processors.Compta;
using Quanotra.Sync.Client.Cresus.Processors.Facturation;
using Quanotra.Sync.Client.Cresus.Processors.Model;
using Quanotra.Sync.Client.Cresus.Processors.Salaire;

namespace Quanotra.Sync.Client.Cresus.Processors
{
    /// <summary>
    /// Maps a file extension or ProcessorType to the concrete processor. Cre and Mch share the Cre
    /// implementations throughout, and any unmapped value throws ArgumentException.
    /// </summary>
    public class ProcessorFactory
    {
        private readonly SyncEngine engine;
        
        public ProcessorFactory(SyncEngine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// Takes a file extension and matches it exactly and case-sensitively, so ".CRE" falls
        /// through to the exception. Callers must pass the extension in lower case.
        /// </summary>
        public ISetupProcessor CreateSetupProcessor(string processorType)
        {
            switch (processorType)
            {
                case ".cre":
                    return new CresusCreSetupProcessor(engine, ProcessorType.Cre);
                // Mch reuses the Cre setup processor and differs only by the ProcessorType passed
                // in.
                case ".nmc":
                    return new CresusCreSetupProcessor(engine, ProcessorType.Mch);
                case ".salx":
                    return new CresusSalxSetupProcessor(engine, ProcessorType.Salx);
                case ".fac":
                    return new CresusFacSetupProcessor(engine, ProcessorType.Fac);
                case ".crb":
                    return new CresusCrbSetupProcessor(engine, ProcessorType.Crb);
                default:
                    throw new ArgumentException($"No processor implementation for '{processorType}'.");
            }
        }
        
        public ISyncProcessor CreateSyncProcessor(ConfigurationInfo config, FolderInfo folder, System.Guid machineId)
        {
            // Single throws if no machine, or more than one machine, lists this folder. Folder
            // matching uses FolderInfo's own equality.
            var machine = config.Shared.Machines.Single(m => m.Folders.Contains(folder));
            var processor = folder.ProcessorType;

            // Only the machine that owns the folder uploads; every other machine receives.
            if ( machine.MachineId == machineId )
            {
                return this.CreateSyncSource(processor);
            }
            else
            {
                return this.CreateSyncTarget(processor);
            }
        }

        /// <summary>
        /// Cre and Mch share one source implementation. Any other unlisted ProcessorType throws.
        /// </summary>
        public ISyncProcessor CreateSyncSource(ProcessorType processor)
        {
            switch (processor)
            {
                case ProcessorType.Cre:
                case ProcessorType.Mch:
                    return new CresusCreSyncSourceProcessor(engine);
                case ProcessorType.Salx:
                    return new CresusSalxSyncSourceProcessor(engine);
                case ProcessorType.Fac:
                    return new CresusFacSyncSourceProcessor(engine);
                case ProcessorType.Crb:
                    return new CresusCrbSyncSourceProcessor(engine);
                default:
                    throw new ArgumentException($"No processor implementation for '{processor}'.");
            }
        }
        
        /// <summary>
        /// Uses the same mapping as CreateSyncSource, but builds target processors.
        /// </summary>
        public ISyncProcessor CreateSyncTarget(ProcessorType processor)
        {
            switch (processor)
            {
                case ProcessorType.Cre:
                case ProcessorType.Mch:
                    return new CresusCreSyncTargetProcessor(engine);
                case ProcessorType.Salx:
                    return new CresusSalxSyncTargetProcessor(engine);
                case ProcessorType.Fac:
                    return new CresusFacSyncTargetProcessor(engine);
                case ProcessorType.Crb:
                    return new CresusCrbSyncTargetProcessor(engine);
                default:
                    throw new ArgumentException($"No processor implementation for '{processor}'.");
            }
        }
        
        /// <summary>
        /// Update processors are built without the engine, unlike the source and target processors.
        /// </summary>
        public IUpdateProcessor CreateSyncUpdateProcessor(ProcessorType processor)
        {
            switch (processor)
            {
                case ProcessorType.Cre:
                case ProcessorType.Mch:
                    return new CresusCreSyncUpdateProcessor();
                case ProcessorType.Salx:
                    return new CresusSalxSyncUpdateProcessor();
                case ProcessorType.Fac:
                    return new CresusFacSyncUpdateProcessor();
                case ProcessorType.Crb:
                    return new CresusCrbSyncUpdateProcessor();
                default:
                    throw new ArgumentException($"No processor implementation for '{processor}'.");
            }
        }
    }
}
