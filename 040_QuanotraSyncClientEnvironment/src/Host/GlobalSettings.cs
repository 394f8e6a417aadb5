/*
 * Keeps a per-machine GUID in a settings file under the local application data folder. Load reads
 * the id from the first line that starts with "machine:". If no id can be read, it generates a new
 * GUID and writes it back. If that write fails, the id is reset to Guid.Empty, so MachineGuid
 * stays empty until a later Load succeeds.
 */
using Quanotra.Sync.Storage;
using Quanotra.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quanotra.Sync.Client.Environment.Host
{
    public class GlobalSettings
    {
        public GlobalSettings()
        {
            string basePath = Path.Combine(LocalStore.GetLocalAppDataPath(), "Quanotra");

            this.path = Path.Combine(basePath, "CresusUpdater (global).settings");
        }

        public System.Guid MachineGuid
        {
            get
            {
                return this.machineGuid;
            }
        }

        public System.Guid Load()
        {
            var prefix = "machine:";

            try
            {
                if (File.Exists(this.path))
                {
                    // A malformed GUID after the prefix throws here, and the catch below only logs
                    // it. machineGuid then stays empty, so a fresh id is generated and saved in
                    // its place.
                    this.machineGuid = this.LoadMachineId(prefix, this.path);
                }
            }
            catch (System.Exception e)
            {
                // Cannot get access to machineGuid
                System.Diagnostics.Trace.WriteLine("Exception: " + e.Message);
            }

            if (this.machineGuid == System.Guid.Empty)
            {
                this.machineGuid = System.Guid.NewGuid();

                try
                {
                    this.SaveMachineId(prefix, this.path);
                }
                catch (System.Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("Exception: " + e.Message);
                    // Resetting to empty stops an id that was never persisted from being handed
                    // out, and callers see Guid.Empty instead.
                    this.machineGuid = System.Guid.Empty;
                }
            }

            return this.machineGuid;
        }

        private void SaveMachineId(object prefix, string path)
        {
            var lines = new List<string>();

            lines.Add(prefix + this.machineGuid.ToString());

            TextFile.ManageFile(path, lines.ToArray(), WritingType.Hidden);
            // Normal clears every other attribute the write left on the file, such as hidden or
            // read-only.
            File.SetAttributes(path, FileAttributes.Normal);
        }

        private Guid LoadMachineId(string prefix, string path)
        {
            var allLines = File.ReadAllLines(path);

            foreach (string line in allLines)
            {
                // The first line with the prefix wins, and any later ones are ignored.
                if (line.StartsWith(prefix))
                {
                    return new System.Guid(line.Substring(prefix.Length));
                }
            }

            // No machine id is created here; Load creates and saves one when it gets
            // Guid.Empty.

            return Guid.Empty;
        }

        private readonly string path;

        private System.Guid machineGuid;
    }
}
