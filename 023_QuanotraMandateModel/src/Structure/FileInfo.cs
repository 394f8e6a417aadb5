/*
 * Models one tracked file as an immutable value: name, CRC32, sequence, code, index, state,
 * version, local step, last changer and two lists of EccInfo entries. Each change goes through a
 * method that returns a new FileInfo or, for With when nothing differs, the same instance. Equals
 * and GetHashCode ignore case in the name, and FolderInfo and FolderManager compare files through
 * them. RemoveEntriesByVersion prunes entries up to a version and marks the file Done once no
 * entries remain.
 */
using System;
using System.Collections.Immutable;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.Diagnostics;
using System.IO;

namespace Quanotra.Mandate.Model.Structure
{
    public class FileInfo : IEquatable<FileInfo>
    {
        private readonly ImmutableList<EccInfo> addEntries;
        private readonly ImmutableList<EccInfo> removeEntries;

        public FileInfo(string itemName, uint crc32, Guid? lastChanger = default, long sequenceId = 0, IEnumerable<EccInfo> addEntries = default, IEnumerable<EccInfo> removeEntries = default, long code = 0, int index = 0, FileStatus filestate = FileStatus.Done, int version = 0, int localStep = 1, string path = null, string folderId = null)
        {
            this.ItemName = itemName;
            this.Crc32 = crc32;
            this.LastChanger = lastChanger;
            this.SequenceId = sequenceId;
            this.Code = code;
            this.Index = index;
            // Null entry arguments become empty lists, so AddEntries and RemoveEntries are never
            // null.
            this.addEntries = addEntries?.ToImmutableList() ?? ImmutableList<EccInfo>.Empty;
            this.removeEntries = removeEntries?.ToImmutableList() ?? ImmutableList<EccInfo>.Empty;

            this.FileState = filestate;

            this.Version = version;
            this.LocalStep = localStep;
        }

        /// <summary>
        /// Keeps only entries whose Version exceeds the given one; e.g. add entries at versions 1,
        /// 2 and 3 with version 2 leave only the one at 3. When both lists end up empty the state
        /// becomes Done, otherwise the current state stays.
        /// </summary>
        public FileInfo RemoveEntriesByVersion(int version)
        {
            var newAllEntry = this.AddEntries.Where(ae => ae.Version > version);
            var newAllRemove = this.RemoveEntries.Where(re => re.Version > version);
            var newfileState = this.FileState;

            if (newAllEntry.Count() == 0 && newAllRemove.Count() == 0)
            {
                newfileState = FileStatus.Done;
            }

            // The filtered queries are new objects, so With's reference check fails and a new
            // FileInfo is always returned, even when no entry was removed.
            var file = this.With(addEntries: newAllEntry, removeEntries: newAllRemove, status: newfileState);
            return file;
        }

        public string ItemName
        {
            get;
        }
        public uint Crc32
        {
            get;
        }
        public long SequenceId
        {
            get;
        }
        public long Code
        {
            get;
        }
        public int Index
        {
            get;
        }

        public int Version
        {
            get;
        }

        public IReadOnlyList<EccInfo> AddEntries => this.addEntries;
        public IReadOnlyList<EccInfo> RemoveEntries => this.removeEntries;

        [JsonConverter(typeof(StringEnumConverter))]
        public FileStatus FileState
        {
            get;
        }
        public Guid? LastChanger
        {
            get;
        }
        public int LocalStep
        {
            get;
        }

        /// <summary>
        /// Lower-cased extension with its dot, e.g. "Report.CRE" gives ".cre"; a name without a dot
        /// gives an empty string.
        /// </summary>
        public string Extension
        {
            get
            {
                return Path.GetExtension (this.ItemName).ToLowerInvariant ();
            }
        }

        /// <summary>
        /// Each null argument keeps the current value; LastChanger, Code and LocalStep cannot be
        /// changed here and are carried over.
        /// </summary>
        public FileInfo With(IEnumerable<EccInfo> addEntries = null, IEnumerable<EccInfo> removeEntries = null, long? sequenceId = null, string itemName = null, uint? crc32 = null,
            FileStatus? status = null, int? version = null, int? index = null, string path = null, string folderId = null)
        {
            var ns = sequenceId ?? this.SequenceId;
            var ni = itemName ?? this.ItemName;
            var nc = crc32 ?? this.Crc32;
            var na = addEntries ?? this.AddEntries;
            var nr = removeEntries ?? this.RemoveEntries;
            var nstatus = status ?? this.FileState;
            var nversion = version ?? this.Version;
            var nindex = index ?? this.Index;

            // Names are compared ordinally here, unlike Equals, and entry lists only by reference,
            // so a new list with the same content still yields a new instance.
            if (this.SequenceId == ns && this.ItemName.Equals(ni) && this.Crc32 == nc && (object)this.AddEntries == na && (object)this.RemoveEntries == nr && (this.FileState == nstatus) && (this.Version == nversion) && (this.Index == nindex))
            {
                return this;
            }

            return new FileInfo(ni, nc, this.LastChanger, ns, na, nr, this.Code, nindex, nstatus, nversion, this.LocalStep);
        }

        /// <summary>
        /// Always returns a new instance with LastChanger set to the given machine id and every
        /// other value kept.
        /// </summary>
        public FileInfo WithLocalChanger(Guid localMachineId)
        {
            return new FileInfo(this.ItemName, this.Crc32, lastChanger: localMachineId, this.SequenceId, this.AddEntries, this.RemoveEntries, this.Code, this.Index, filestate: this.FileState, version: this.Version, localStep: this.LocalStep);
        }

        /// <summary>
        /// Returns a copy with Version one higher, e.g. 4 becomes 5; everything else, entries
        /// included, is kept.
        /// </summary>
        public FileInfo IncrementVersion()
        {
            var version = this.Version + 1;
            return new FileInfo(this.ItemName, this.Crc32, this.LastChanger, this.SequenceId, this.AddEntries, this.RemoveEntries, this.Code, this.Index, this.FileState, version, this.LocalStep);
        }

        /// <summary>
        /// Copy with LocalStep one higher; ResetLocalStep brings it back to 1.
        /// </summary>
        public FileInfo IncrementLocalStep()
        {
            var nstep = this.LocalStep + 1;
            return new FileInfo(this.ItemName, this.Crc32, this.LastChanger, this.SequenceId, this.AddEntries, this.RemoveEntries, this.Code, this.Index, this.FileState, this.Version, nstep);
        }

        /// <summary>
        /// Sets LocalStep back to 1, the constructor's default.
        /// </summary>
        public FileInfo ResetLocalStep()
        {
            return new FileInfo(this.ItemName, this.Crc32, this.LastChanger, this.SequenceId, this.AddEntries, this.RemoveEntries, this.Code, this.Index, this.FileState, this.Version, 1);
        }

        /// <summary>
        /// Compares every stored value; the entry lists match if they are the same object or hold
        /// equal EccInfo items in the same order.
        /// </summary>
        public bool Equals(FileInfo other)
        {
            if (other == null)
                return false;

            if (other == this)
                return true;

            // ItemName is matched ignoring case under the current culture, and GetHashCode uses
            // the same comparer.
            if (StringComparer.CurrentCultureIgnoreCase.Equals(this.ItemName, other.ItemName) && this.Crc32 == other.Crc32 && this.SequenceId == other.SequenceId && this.Code == other.Code && this.Index == other.Index)
            {
                if ((object)this.AddEntries == other.AddEntries || this.AddEntries.SequenceEqual(other.AddEntries))
                {
                    if ((object)this.RemoveEntries == other.RemoveEntries || this.RemoveEntries.SequenceEqual(other.RemoveEntries))
                    {
                        if (this.LastChanger == other.LastChanger && this.FileState == other.FileState && this.Version == other.Version && this.LocalStep == other.LocalStep)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Lets object-typed comparisons reach the typed Equals; null or anything that is not a
        /// FileInfo gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as FileInfo);
        }


        public override int GetHashCode()
        {
            // The entry lists add only their count here, since Equals compares them by
            // content.
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.ItemName)
                ^ this.Crc32.GetHashCode()
                ^ this.SequenceId.GetHashCode()
                ^ this.Code.GetHashCode()
                ^ this.Index.GetHashCode()
                ^ this.AddEntries.Count.GetHashCode()
                ^ this.RemoveEntries.Count.GetHashCode()
                ^ this.LastChanger.GetHashCode()
                ^ this.FileState.GetHashCode()
                ^ this.Version.GetHashCode()
                ^ this.LocalStep.GetHashCode();
        }

        /// <summary>
        /// Writes one trace line with name, sequence, code and CRC after the prefix;
        /// FolderInfo.DebugDump calls it with a deeper indent.
        /// </summary>
        public void DebugDump(string prefix)
        {
            Quanotra.Utility.Trace.WriteLine(
                string.Format("{0}{1} > seq={2} code={3} crc={4}",
                    prefix,
                    this.ItemName,
                    this.SequenceId,
                    this.Code,
                    this.Crc32));
        }

        /// <summary>
        /// Shows only each entry's LineCount followed by " ~ ", so two add entries with 10 and 4
        /// lines print "10 ~ 4 ~ ".
        /// </summary>
        public override string ToString()
        {
            var s = "";
            foreach (var item in this.AddEntries)
            {
                s += item.LineCount.ToString() + " ~ ";
            }
            var sr = "";
            foreach (var item in this.RemoveEntries)
            {
                sr += item.LineCount.ToString() + " ~ ";
            }

            return "\t\t\t itemName : " + this.ItemName + "\n" +
                   "\t\t\t AddEntries : " + s + "\n" +
                   "\t\t\t RemoveEntries : " + sr + "\n" +
                   "\t\t\t FileState : " + this.FileState.ToString() + "\n" +
                   "\t\t\t LastChanger : " + this.LastChanger.ToString() + "\n" +
                   "\t\t\t Version : " + this.Version.ToString() + "\n" +
                   "\t\t\t LocalStep : " + this.LocalStep.ToString();
        }
    }
}
