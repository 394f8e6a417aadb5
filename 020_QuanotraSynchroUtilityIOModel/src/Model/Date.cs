/*
 * A calendar day stored as three numbers with no calendar check, all zeros meaning empty. Equality
 * goes through CompareTo, which orders by year, then month, then day, so the empty date sorts
 * before every real one.
 */
using System;
using System.Globalization;

namespace Obretec.Synchro.Model
{
    /// <summary>
    /// A calendar day; default(Date) is the empty date.
    /// </summary>
    public struct Date : IEquatable<Date>, IComparable<Date>
    {
        public static readonly Date Empty;

        public Date(int year, int month, int day)
        {
            this.Year = year;
            this.Month = month;
            this.Day = day;
        }

        public int Year { get; }

        public int Month { get; }

        public int Day { get; }

        public bool IsEmpty => this.Year == 0 && this.Month == 0 && this.Day == 0;

        public bool Equals(Date other) => this.CompareTo(other) == 0;

        public override bool Equals(object obj) => obj is Date date && this.Equals(date);

        public override int GetHashCode() => HashCode.Combine(this.Year, this.Month, this.Day);

        public int CompareTo(Date other) => (this.Year, this.Month, this.Day).CompareTo((other.Year, other.Month, other.Day));

        public string ToStringDayMonthYear(char separator) => this.Format(separator, "00");

        public string ToStringDayMonthFullYear(char separator) => this.Format(separator, "0000");

        private string Format(char separator, string yearFormat)
        {
            // Day and month are padded to two digits and the year to the given format's width;
            // Date(2024, 3, 5) with '.' and "0000" gives "05.03.2024", and an empty date gives "".
            return this.IsEmpty ? "" : string.Format(CultureInfo.InvariantCulture, "{0:00}{1}{2:00}{1}{3:" + yearFormat + "}", this.Day, separator, this.Month, this.Year);
        }
    }
}
