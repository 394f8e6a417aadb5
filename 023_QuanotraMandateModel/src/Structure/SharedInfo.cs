/*
 * Immutable snapshot of the machines sharing a mandate and the user emails attached to it, with
 * Folders flattening every machine's folders. With and AddUserEmail return new values instead of
 * mutating, and With hands back the same instance when nothing differs, so a reference comparison
 * reveals a change. Equality looks only at the machine list, so instances that differ only in
 * emails compare equal. DebugDump writes the instance as indented JSON to a temp file for
 * inspection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Globalization;
using Quanotra.Mandate.Model.Structure;
using Newtonsoft.Json;
using Quanotra.Utility;
using System.IO;
using System.Runtime.CompilerServices;

namespace Quanotra.Mandate.Model.Structure
{
    public class SharedInfo : IEquatable<SharedInfo>
    {
        /// <summary>
        /// Both sequences are copied into immutable lists; a null argument makes ToImmutableList
        /// throw ArgumentNullException.
        /// </summary>
        public SharedInfo(IEnumerable<MachineInfo> machines, IEnumerable<string> userEmails)
        {
            this.Machines = machines.ToImmutableList();
            this.UserEmails = userEmails.ToImmutableList();
        }

        [JsonIgnore]
        public IEnumerable<FolderInfo> Folders => this.Machines.SelectMany(x => x.Folders);

        public IReadOnlyList<MachineInfo> Machines { get; }

        public IReadOnlyList<string> UserEmails { get; }

        public SharedInfo With(IEnumerable<MachineInfo> machines = null, IEnumerable<string> usersEmail = null)
        {
            // Null means keep the current list; the lists are then compared element by element
            // using MachineInfo's own equality.
            var localMachines  = machines    ?? this.Machines;
            var localEmails    = usersEmail  ?? this.UserEmails;

            if (this.UserEmails.SequenceEqual(localEmails) && this.Machines.SequenceEqual(localMachines))
            {
                return this;
            }
            else
            {
                return new SharedInfo(localMachines, localEmails);
            }

        }

        /// <summary>
        /// Always builds a new instance, even when the email is null, empty or already present.
        /// </summary>
        public SharedInfo AddUserEmail(string userEmail)
        {
                //
                // Recherche s'il existe déjà
                //

                var emails = new List<string>();
                emails.AddRange(this.UserEmails);

                if (!string.IsNullOrEmpty(userEmail))
                {
                    // List Contains uses ordinal string equality, so the same address in different
                    // letter case is added again.
                    if (!emails.Contains(userEmail))
                    {
                        emails.Add(userEmail);
                    }
                }

                return new SharedInfo(this.Machines, emails);
        }

        public bool Equals(SharedInfo other)
        {
            if (other == null)
            {
                return false;
            }

            // This is a reference check, since SharedInfo declares no == operator.
            if (other == this)
            {
                return true;
            }

            // UserEmails take no part; the same machine list object skips the element-wise
            // comparison.
            return this.Machines == other.Machines || this.Machines.SequenceEqual(other.Machines);
        }

        public void DebugDump(string message)
        {
            var content = JsonConvert.SerializeObject(this, Formatting.Indented);
            // UTC ticks in the file name keep successive dumps from overwriting each other.
            var path    = Path.Combine(Path.GetTempPath(), "settings-" + DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture) + ".json");

            // The path is written together with the message so the dump file can be found.
            Trace.WriteLine(message + ", path=" + path);

            TextFile.ManageFile(path, new List<string>() { content }, WritingType.Text);
        }

        public override string ToString()
        {
            var str = "";
            foreach(var json in this.Machines)
            {
                // One line per machine; a null entry produces an empty line.
                str += json?.ToString() + "\n";
            }
            return str;
        }
    }
}
