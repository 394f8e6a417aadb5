/*
 * Models one machine by id and host name together with its folders, kept as an immutable list that
 * the last two constructors sort by DateRange. With and the Update methods build new instances
 * through the JSON constructor, so folders are re-sorted on every change. MachineManager relies on
 * With for adding, replacing and removing folders.
 */
using System;
using System.Linq;

using System.Collections.Generic;
using System.Collections.Immutable;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace Quanotra.Mandate.Model.Structure
{
    public class MachineInfo : IEquatable<MachineInfo>
    {

        private readonly ImmutableList<FolderInfo> folders;

        /// <summary>
        /// HostName comes from the current machine, not from an argument; the folder list starts
        /// empty.
        /// </summary>
        public MachineInfo(Guid machineId)
        {
            this.MachineId = machineId;
            this.HostName = Environment.MachineName;
            this.folders = ImmutableList<FolderInfo>.Empty;
        }

        public MachineInfo(Guid machineId, FolderInfo folder)
        {
            this.MachineId = machineId;
            this.HostName = Environment.MachineName;
            var folders = new List<FolderInfo> { folder };
            this.folders = ImmutableList.ToImmutableList(folders.OrderBy(f => f.DateRange));
        }

        /// <summary>
        /// Json.NET uses this constructor when deserializing; the given host name is kept, and a
        /// null folders argument throws ArgumentNullException in OrderBy.
        /// </summary>
        [JsonConstructor]
        public MachineInfo (Guid machineId, IEnumerable<FolderInfo> folders, String hostName)
        {
            this.MachineId = machineId;
            this.HostName = hostName;
            this.folders = ImmutableList.ToImmutableList(folders.OrderBy(f => f.DateRange));
        }

        public Guid MachineId
        {
            get;
        }


        public string HostName
        {
            get;
        }

        public IReadOnlyList<FolderInfo> Folders => this.folders;

        public bool Equals(MachineInfo other)
        {
            if (other == null)
                return false;

            if (other == this)
                return true;

            if (this.MachineId == other.MachineId)
            {
                // Folders == other.Folders compares references, since IReadOnlyList has no ==
                // operator; otherwise folders must be equal in order. HostName is compared
                // ordinally and case-sensitively.
                if (Folders == other.Folders || Folders.SequenceEqual(other.Folders))
                {
                    return HostName.Equals(other.HostName);
                }
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as MachineInfo);
        }

        public override int GetHashCode()
        {
            return this.MachineId.GetHashCode() ^ this.Folders.Aggregate(17, (h, f) => unchecked(h * 31 + (f == null ? 0 : f.GetHashCode()))) ^ this.HostName.GetHashCode();
        }

        /// <summary>
        /// Returns this when the folders equal the current ones in order; otherwise the new
        /// instance sorts them by DateRange, so the caller's order is not kept.
        /// </summary>
        public MachineInfo With(IEnumerable<FolderInfo> folders)
        {
            var nHosts = ImmutableList.ToImmutableList(folders);

            if (this.folders.SequenceEqual(nHosts))
            {
                return this;
            }

            return new MachineInfo(this.MachineId, nHosts, this.HostName);
        }

        /// <summary>
        /// Always returns a new instance with the same folders and host name.
        /// </summary>
        public MachineInfo UpdateMachineId(Guid newMachineId)
        {
            return new MachineInfo (newMachineId, this.Folders, this.HostName);
        }

        public MachineInfo UpdateHostName (String hostName)
        {
            return new MachineInfo (this.MachineId, this.Folders, hostName);
        }


        public override string ToString()
        {
            var o = "";
            foreach (var item in this.Folders)
            {
                o = o + item + "\n";

            }
            return "\t MachineId : " + MachineId + "\n" +
                   "\t HostName : " + HostName + "\n" +
                   "\t Folders : [\n" + o + "\n" +
                   "\t ]";
        }

    }
}
