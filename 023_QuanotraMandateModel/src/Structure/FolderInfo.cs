/*
 * Models one folder of files handled by a single processor type, as an immutable value with a date
 * range, path, file name, id, path id and attach state. Changes come back as new instances: With
 * replaces files and identity fields, and the state methods set the attach state,
 * DetachedLastComptabilise also marking every file Pending. Equality covers all of these plus the
 * file list in order, and FileExt maps the processor type to the extension that FullName and
 * ToString depend on.
 */
using Quanotra.Mandate.Model.Date;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Quanotra.Mandate.Model.Structure
{
    public class FolderInfo : IEquatable<FolderInfo>
    {
        private readonly ImmutableList<FileInfo> files;

        /// <summary>
        /// files must not be null, since ToImmutableList throws ArgumentNullException for null.
        /// IsRemote is always false after this constructor.
        /// </summary>
        public FolderInfo(ProcessorType processorType, string path, IEnumerable<FileInfo> files, string fileName, string id, string pathId = null, DateRange dateRange = default, AttachState attachState = AttachState.Attached)
        {
            this.ProcessorType = processorType;
            this.DateRange = dateRange;
            this.Path = path;
            this.FileName = fileName;
            this.Id = id;
            this.AttachState = attachState;
            this.PathId = pathId;
            this.IsRemote = false;
            this.files = ImmutableList.ToImmutableList(files);
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public ProcessorType ProcessorType
        {
            get;
        }

        public string Path
        {
            get;
        }

        public DateRange DateRange
        {
            get;
        }

        public IReadOnlyList<FileInfo> Files => this.files;

        public string FileName
        {
            get;
        }

        public string FullName
        {
            get
            {
                return this.FileName + this.FileExt;
            }
        }

        /// <summary>
        /// Supports Cre, Mch, Fac, Salx and Crb; any other processor type throws ArgumentException,
        /// and so do FullName and ToString. E.g. FileName "ledger" with Crb gives FullName
        /// "ledger.crb".
        /// </summary>
        public string FileExt
        {
            get
            {
                switch (this.ProcessorType)
                {
                    case ProcessorType.Cre: return ".cre";
                    case ProcessorType.Mch: return ".nmc";
                    case ProcessorType.Fac: return ".fac";
                    case ProcessorType.Salx: return ".salx";
                    case ProcessorType.Crb: return ".crb";
                    default:
                        throw new System.ArgumentException(string.Format("Unsupported ProcessorType.{0}", this.ProcessorType));
                }
            }
        }

        public string Id
        {
            get;
        }

        /// <summary>
        /// Json.NET leaves AttachState out of the serialized form.
        /// </summary>
        [JsonIgnore]
        public AttachState AttachState { get; }

        public string PathId
        {
            get;
        }

        public bool IsRemote { get; }

        /// <summary>
        /// Files match if they are the same list or hold equal FileInfo items in the same order, so
        /// a reordered file list makes two folders unequal.
        /// </summary>
        public bool Equals(FolderInfo other)
        {
            if (other == null)
                return false;

            if (other == this)
                return true;

            if (this.ProcessorType == other.ProcessorType)
            {
                if (this.DateRange.Equals(other.DateRange) && this.Path.Equals(other.Path) && this.FileName.Equals(other.FileName) && this.Id == other.Id && PathId == other.PathId)
                {
                    if (ReferenceEquals(Files, other.Files) || Files.SequenceEqual(other.Files))
                    {
                        if (AttachState == other.AttachState)
                        {
                            return IsRemote == other.IsRemote;
                        }
                    }
                }
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as FolderInfo);
        }

        /// <summary>
        /// File hashes are folded in order with a 31 multiplier, matching the order-sensitive file
        /// check in Equals; e.g. files hashing to 2 then 5 give (17*31+2)*31+5 = 16404.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ProcessorType.GetHashCode()
                ^ this.DateRange.GetHashCode()
                ^ this.Path.GetHashCode()
                ^ this.FileName.GetHashCode()
                ^ this.Id.GetHashCode()
                ^ (this.PathId?.GetHashCode() ?? 0)
                ^ this.files.Aggregate(17, (h, f) => unchecked(h * 31 + (f?.GetHashCode() ?? 0)))
                ^ this.AttachState.GetHashCode()
                ^ this.IsRemote.GetHashCode();
        }

        /// <summary>
        /// Unlike the other arguments, an omitted or null files argument gives an empty file list
        /// instead of keeping the current files, so a call that only changes the path must pass
        /// Files again.
        /// </summary>
        public FolderInfo With(IEnumerable<FileInfo> files = default, string path = default, string fileName = default,
            string id = default, string pathId = default, DateRange dateRange = default)
        {
            var nFiles = files == null ?
                ImmutableList<FileInfo>.Empty :
                ImmutableList.ToImmutableList(files);

            var nPath = path ?? this.Path;
            var nFileName = fileName ?? this.FileName;
            var nId = id ?? this.Id;
            var nPathId = pathId ?? this.PathId;
            // A default DateRange keeps the current range, so a range equal to the default cannot
            // be set through With.
            var nDateRange = dateRange.Equals(default (DateRange)) ? this.DateRange : dateRange;

            if (this.files.SequenceEqual(nFiles)
                && nPath == this.Path && nFileName == this.FileName
                && nId == this.Id && nPathId == this.PathId
                && nDateRange.Equals(this.DateRange))
            {
                return this;
            }

            // ProcessorType and AttachState are carried over, while IsRemote comes back false from
            // the constructor.
            return new FolderInfo(this.ProcessorType, nPath, nFiles, nFileName, nId, nPathId, nDateRange, this.AttachState);
        }

        public void DebugDump(string prefix)
        {
            Quanotra.Utility.Trace.WriteLine(prefix + FileName);
            Quanotra.Utility.Trace.Execute(() =>
            {
                this.files.ForEach((x) => { x.DebugDump(prefix + "  "); });
            });
        }

        public FolderInfo WithDetachedState()
        {
            return new FolderInfo(ProcessorType, Path, Files, FileName, Id, PathId, DateRange, AttachState.Detached);
        }

        public FolderInfo WithRemovedState()
        {
            return new FolderInfo(ProcessorType, Path, Files, FileName, Id, PathId, DateRange, AttachState.Removed);
        }

        /// <summary>
        /// Returns a copy marked RemoteDetached; the constructor's ToImmutableList runs the Select
        /// once, so each file's With is called once.
        /// </summary>
        public FolderInfo DetachedLastComptabilise()
        {
            //Set all the Files as Pending
            var files = this.Files.Select(f => f.With(status: FileStatus.Pending));

            return new FolderInfo(ProcessorType, Path, files, FileName, Id, PathId, DateRange, AttachState.RemoteDetached);
        }

        public override string ToString()
        {
            var o = "";
            foreach (var item in this.Files)
            {
                o = o + item + "\n";
            }

            return "\t\t FileExt : " + FileExt + "\n" +
                   "\t\t FileName : " + FileName + "\n" +
                   "\t\t Path : " + Path + "\n" +
                   "\t\t Files : [\n" + o + "\n" +
                   "\t\t ]";
        }

    }
}
