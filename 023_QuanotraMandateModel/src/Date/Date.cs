/*
 * Holds a calendar day as three plain integers, with all three at zero meaning empty, which is
 * also the default struct value. Parse reads the zero-padded year-month-day text that ToString
 * writes, and it maps null or empty text back to Empty, so the two round-trip. Equality, hashing
 * and CompareTo work field by field in year, month, day order and never check ranges. Only the
 * DateTime property builds a real DateTime, so impossible days surface there.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Quanotra.Mandate.Model.Date
{
    public struct Date : IEquatable<Date>, IComparable<Date>
    {
        /// <summary>
        /// Never assigned, so it keeps the default with all fields zero and IsEmpty true;
        /// DateRange.Overlap compares ends against it to spot open ends.
        /// </summary>
        public static readonly Date Empty;

        /// <summary>
        /// Json.NET calls this when reading and matches the Year, Month and Day members to the
        /// parameters by name; nothing is range-checked, so February 30 is stored as given.
        /// </summary>
        [JsonConstructor]
        public Date(int year, int month, int day)
        {
            this.Year = year;
            this.Month = month;
            this.Day = day;
        }

        /// <summary>
        /// Keeps only the calendar day; the time of day and the DateTime kind are dropped.
        /// </summary>
        public Date(DateTime date)
            : this(date.Year, date.Month, date.Day)
        {
        }

        public int Year { get; }

        public int Month { get; }

        public int Day { get; }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for the empty date or any field out of range, because
        /// DateTime needs a year of at least 1 and a real day of that month.
        /// </summary>
        [JsonIgnore]
        public DateTime DateTime => new DateTime(this.Year, this.Month, this.Day);

        [JsonIgnore]
        public bool IsEmpty => this.Year == 0 && this.Month == 0 && this.Day == 0;

        #region IEquatable Members

        public bool Equals(Date other)
        {
            return this.Year == other.Year &&
                   this.Month == other.Month &&
                   this.Day == other.Day;
        }

        public override bool Equals(object obj)
        {
            return obj is Date && this.Equals((Date)obj);
        }

        public override int GetHashCode()
        {
            // Equal dates hash alike, but swapped month and day collide, e.g. 2020-03-05 and
            // 2020-05-03 give the same hash.
            return this.Year.GetHashCode() ^ this.Month.GetHashCode() ^ this.Day.GetHashCode();
        }
        #endregion

        public override string ToString()
        {
            if (this.IsEmpty)
            {
                return "";
            }
            else
            {
                // Gives e.g. 2012-12-09, the only shape Parse accepts.
                return string.Format(CultureInfo.InvariantCulture, "{0:0000}-{1:00}-{2:00}", this.Year, this.Month, this.Day);
            }
        }

        public string ToStringDayMonthYear(char separator)
        {
            if (this.IsEmpty)
            {
                return "";
            }
            else
            {
                // Index 0 is the separator; 00 sets only a minimum width, so year 2012 still
                // prints in full as 09/12/2012, and this differs from the full-year form only
                // below year 1000, e.g. year 5 gives 05 here and 0005 there.
                return string.Format(CultureInfo.InvariantCulture, "{1:00}{0}{2:00}{0}{3:00}",
                                     separator, this.Day, this.Month, this.Year);
            }
        }

        public string ToStringDayMonthFullYear(char separator)
        {
            if (this.IsEmpty)
            {
                return "";
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture, "{1:00}{0}{2:00}{0}{3:0000}",
                                     separator, this.Day, this.Month, this.Year);
            }
        }

        public static Date Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return Date.Empty;
            }

        //  "2012-12-09";
            var split = value.Split('-');

            // Checks only the total length and the count of dashes, so 2012-1-009 passes and
            // becomes 2012-01-09, while a leading minus sign adds a part and fails.
            if (value.Length != 10 || split.Length != 3)
            {
                throw new System.Exception ("Invalid date format");
            }
            
            // int.Parse throws FormatException on non-digit parts; values are not range-checked,
            // so 2012-13-40 yields a Date that fails only later, in DateTime.
            var year  = int.Parse (split[0],System.Globalization.CultureInfo.InvariantCulture);
            var month = int.Parse (split[1],System.Globalization.CultureInfo.InvariantCulture);
            var day   = int.Parse (split[2],System.Globalization.CultureInfo.InvariantCulture);
            
            return new Date (year,month,day);
        }

        public int CompareTo(Date date)
        {

            // Year decides first, then month, then day; the empty date sorts before any date with
            // a positive year.
            if (this.Year > date.Year)
            {
                return 1;
            }

            if (this.Year < date.Year)
            {
                return -1;
            }

            if (this.Month > date.Month)
            {
                return 1;
            }

            if (this.Month < date.Month)
            {
                return -1;
            }

            if (this.Day > date.Day)
            {
                return 1;
            }

            if (this.Day < date.Day)
            {
                return -1;
            }

            return 0;
        }
    }
}
