/*
 * Describes one synchronised file as an immutable value: checksum, last changing machine, sequence
 * id, the changes adding and removing entries, status and version. Each update returns a new
 * instance carrying every field except those it replaces. DateRange is not stored; it is parsed
 * from the file name each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Obretec.Synchro.Model
{
    /// <summary>
    /// A file of a synchronised folder, with its checksum, version and the entries changed since
    /// the last version.
    /// </summary>
    public class FileInfo
    {
        private static readonly Regex RangeRegex = new Regex(@"\((\d\d)-(\d\d)-(\d{4}) ~ (\d\d)-(\d\d)-(\d{4})\)");

        public FileInfo(string itemName, uint crc32, Guid? lastChanger, long sequenceId, IReadOnlyList<EccInfo> addEntries, IReadOnlyList<EccInfo> removeEntries, long code, int index, FileStatus fileState, int version = 0)
        {
            this.ItemName = itemName;
            this.Crc32 = crc32;
            this.LastChanger = lastChanger;
            this.SequenceId = sequenceId;
            // A null list becomes empty and either list is copied, so AddEntries and RemoveEntries
            // are never null and don't follow later changes to the caller's list.
            this.AddEntries = (addEntries ?? Enumerable.Empty<EccInfo>()).ToList();
            this.RemoveEntries = (removeEntries ?? Enumerable.Empty<EccInfo>()).ToList();
            this.Code = code;
            this.Index = index;
            this.FileState = fileState;
            this.Version = version;
        }

        public string ItemName { get; }

        public uint Crc32 { get; }

        public Guid? LastChanger { get; }

        public long SequenceId { get; }

        public IReadOnlyList<EccInfo> AddEntries { get; }

        public IReadOnlyList<EccInfo> RemoveEntries { get; }

        public long Code { get; }

        public int Index { get; }

        public FileStatus FileState { get; }

        public int Version { get; }

        public string Extension => System.IO.Path.GetExtension(this.ItemName);

        /// <summary>
        /// The range a long file holds, read from its name "Name (dd-MM-yyyy ~ dd-MM-yyyy).ext";
        /// empty for any other name.
        /// </summary>
        public DateRange DateRange
        {
            get
            {
                // The pattern is not anchored, so the range may sit anywhere in the name; a null
                // name matches nothing and gives the empty range.
                var match = RangeRegex.Match(this.ItemName ?? "");
                if (!match.Success)
                {
                    return default;
                }

                int Part(int group) => int.Parse(match.Groups[group].Value);
                // Groups hold day, month, year; "Pay (01-04-2024 ~ 30-06-2024).ecs" gives 1 Apr
                // 2024 to 30 Jun 2024.
                return new DateRange(new Date(Part(3), Part(2), Part(1)), new Date(Part(6), Part(5), Part(4)));
            }
        }

        /// <summary>
        /// The extension comparison ignores case, so ".TCC" also counts.
        /// </summary>
        public bool IsTcc() => string.Equals(this.Extension, ".tcc", StringComparison.OrdinalIgnoreCase);

        public FileInfo With(IEnumerable<EccInfo> addEntries, IEnumerable<EccInfo> removeEntries, uint crc32, FileStatus fileState, int index)
        {
            // Keeps name, changer, sequence id, code and version; null entry sequences end up as
            // empty lists.
            return new FileInfo(this.ItemName, crc32, this.LastChanger, this.SequenceId, addEntries?.ToList(), removeEntries?.ToList(), this.Code, index, fileState, this.Version);
        }

        public FileInfo WithLocalChanger(Guid machineId)
        {
            return new FileInfo(this.ItemName, this.Crc32, machineId, this.SequenceId, this.AddEntries, this.RemoveEntries, this.Code, this.Index, this.FileState, this.Version);
        }

        public FileInfo IncrementVersion()
        {
            return new FileInfo(this.ItemName, this.Crc32, this.LastChanger, this.SequenceId, this.AddEntries, this.RemoveEntries, this.Code, this.Index, this.FileState, this.Version + 1);
        }
    }
}
