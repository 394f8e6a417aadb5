/*
 * Immutable record of one entry's date, serie, line count and version, compared by value so that
 * FileInfo can match its entry lists.
 */
using System;

namespace Quanotra.Mandate.Model
{
    public class EccInfo : IEquatable<EccInfo>
    {
        public EccInfo(DateTime dateTime = default, int serie = 0, int lineCount = 0, int version = 0)
        {
            this.DateTime = dateTime;
            this.Serie = serie;
            this.LineCount = lineCount;
            this.Version = version;
        }

        public DateTime DateTime
        {
            get;
        }

        public int Serie
        {
            get;
        }

        public int LineCount
        {
            get;
        }
        public int Version
        {
            get;
        }

        /// <summary>
        /// other == this compares references, since EccInfo declares no == operator; otherwise all
        /// four fields must match. FileInfo's SequenceEqual calls reach this method through the
        /// default equality comparer.
        /// </summary>
        public bool Equals(EccInfo other)
        {
            if (other == null)
                return false;

            if (other == this)
                return true;

            return this.DateTime == other.DateTime
                && this.Serie == other.Serie
                && this.LineCount == other.LineCount
                && this.Version == other.Version;
        }

        /// <summary>
        /// XOR of the four field hashes, so equal fields always give equal hashes, as Equals needs.
        /// </summary>
        public override int GetHashCode()
        {
            return DateTime.GetHashCode()
                ^ Serie.GetHashCode()
                ^ LineCount.GetHashCode()
                ^ Version.GetHashCode();
        }
    }
}
