/*
 * Pairs a first and a last Date into a range. An empty end counts as open in Overlap, and a range
 * with both ends empty overlaps every range. Newer builds on Overlap, and CompareTo builds on
 * Newer so that newer ranges sort first, with descending first and last dates as the tiebreak.
 * Contains and ToString treat the ends as plain dates with no open-end handling.
 */
using System;
using System.Globalization;

namespace Quanotra.Mandate.Model.Date
{
    public struct DateRange : IEquatable<DateRange>, IComparable<DateRange>
    {
        public DateRange(Date first, Date last)
        {
            this.First = first;
            this.Last  = last;
        }

        public Date First { get; }

        public Date Last { get; }

        /// <summary>
        /// For overlapping ranges, newer means ending later; for disjoint ones it means ending
        /// after the other starts. E.g. year 2020 against year 2019 gives 2020-12-31 after
        /// 2019-01-01, so true, while the reverse gives false.
        /// </summary>
        public bool Newer(DateRange other)
        {
            if (DateRange.Overlap(this, other))
            {
                return this.Last.CompareTo(other.Last) > 0;
            }
            else
            {
                return this.Last.CompareTo(other.First) > 0;
            }
        }

        #region IEquatable Members

        public bool Equals(DateRange other) => this.First.Equals(other.First) && this.Last.Equals(other.Last);

        public override bool Equals(object obj)
        {
            return obj is DateRange && this.Equals((DateRange)obj);
        }

        public override int GetHashCode()
        {
            // Both dates' hashes are combined with XOR, so any range whose First equals its Last
            // hashes to zero.
            return this.First.GetHashCode() ^ this.Last.GetHashCode();
        }

        #endregion

        /// <summary>
        /// Follows the current culture's short date pattern, so the text varies by machine; an
        /// empty end throws when building the DateTime.
        /// </summary>
        public override string ToString()
        {
            var d1 = new DateTime(First.Year, First.Month, First.Day);
            var d2 = new DateTime(Last.Year, Last.Month, Last.Day);

            var p = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

            return d1.ToString(p) + " ~ " + d2.ToString(p);
        }

        /// <summary>
        /// Both ends are inclusive; an empty Last is the lowest date, so such a range contains no
        /// date with a positive year.
        /// </summary>
        public bool Contains(Date date)
        {
            bool result = false;

            if (this.First.CompareTo(date) <= 0)
            {
                if (this.Last.CompareTo(date) >= 0)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false only when one range ends strictly before the other starts, with an empty
        /// Last treated as unbounded and a fully empty range matching everything.
        /// </summary>
        public static bool Overlap(DateRange a, DateRange b)
        {
            //		OPTIMISATION: vérification de base (qui permet d'éviter un
            //		calcul du Boundings trop fastidieux dans le cas où le test
            //		est vraiment très simple)

            if (a.First.CompareTo(Date.Empty) == 0 && a.Last.CompareTo(Date.Empty) == 0)
            {
                return true;
            }

            if (b.First.CompareTo(Date.Empty) == 0 && b.Last.CompareTo(Date.Empty) == 0)
            {
                return true;
            }

            // When a has no end, it misses b only if b has a real end that falls before a starts.
            if (a.Last.CompareTo(Date.Empty) == 0)
            {
                if (b.Last.CompareTo(Date.Empty) != 0 && a.First.CompareTo(b.Last) > 0)
                {
                    return false;
                }
        }
            else
            {
                // An empty b.First compares lowest, so this test never fires for it.
                if (a.Last.CompareTo(b.First) < 0)
                {
                    return false;
                }
            }


            // Same test as above with a and b swapped.
            if (b.Last.CompareTo(Date.Empty) == 0)
            {
                if (a.Last.CompareTo(Date.Empty) != 0 && b.First.CompareTo(a.Last) > 0)
                {
                    return false;
                }
            }
            else
            {
                // Catches a starting after b ends, e.g. a = year 2020 and b = year 2019, since
                // 2020-01-01 follows 2019-12-31.
                if (a.First.CompareTo(b.Last) > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Covers the whole calendar year, e.g. 2024 gives 2024-01-01 to 2024-12-31, both ends
        /// inclusive under Contains.
        /// </summary>
        public static DateRange GenerateDate(int year)
        {
            var start = new Date (year, 1,  1);
            var end   = new Date (year, 12, 31);

            return new DateRange (start, end);
        }

        /// <summary>
        /// Returns -1 when this is newer and 1 when the other is newer; when neither is newer, it
        /// compares the other to this so the order stays descending. E.g. year 2020 against year
        /// 2019 gives -1, so 2020 sorts first.
        /// </summary>
        public int CompareTo(DateRange date)
        {
            if (this.Equals(date))
            {
                return 0;
            }

            if (this.Newer(date))
            {
                return -1;
            }

            if (!date.Newer(this))
            {
                int byFirst = date.First.CompareTo(this.First);
                return byFirst != 0 ? byFirst : date.Last.CompareTo(this.Last);
            }

            return 1;
        }
    }
}
