/*
 * Two dates bounding a period, compared by First and then Last. Overlap treats an empty Last as
 * open-ended, and since the empty date sorts first, an empty First acts as an open start.
 */
using System;

namespace Obretec.Synchro.Model
{
    /// <summary>
    /// The days from First to Last, both included; an empty Last leaves the range open.
    /// </summary>
    public struct DateRange : IEquatable<DateRange>, IComparable<DateRange>
    {
        public DateRange(Date first, Date last)
        {
            this.First = first;
            this.Last = last;
        }

        public Date First { get; }

        public Date Last { get; }

        public bool Equals(DateRange other) => this.First.Equals(other.First) && this.Last.Equals(other.Last);

        public override bool Equals(object obj) => obj is DateRange range && this.Equals(range);

        public override int GetHashCode() => HashCode.Combine(this.First, this.Last);

        public int CompareTo(DateRange other) => this.First.CompareTo(other.First) != 0 ? this.First.CompareTo(other.First) : this.Last.CompareTo(other.Last);

        /// <summary>
        /// An empty range overlaps everything.
        /// </summary>
        public static bool Overlap(DateRange a, DateRange b)
        {
            if ((a.First.IsEmpty && a.Last.IsEmpty) || (b.First.IsEmpty && b.Last.IsEmpty))
            {
                return true;
            }

            // The comparison is strict, so ranges sharing a day overlap, and an empty Last is
            // never before anything. For 01.01–31.03 against 01.04–open, aBeforeB is true, so
            // there is no overlap.
            bool aBeforeB = !a.Last.IsEmpty && a.Last.CompareTo(b.First) < 0;
            bool bBeforeA = !b.Last.IsEmpty && b.Last.CompareTo(a.First) < 0;

            return !aBeforeB && !bBeforeA;
        }
    }
}
