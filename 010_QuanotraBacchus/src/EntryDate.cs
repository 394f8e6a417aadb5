/*
 * Wraps a DateOnly as a calendar day, ordered by that date and written with a two-digit day and
 * month. Parse is more lenient than ToString: "d.M.yyyy" accepts one or two digits for day and
 * month, so both the written form and shortened ones read back.
 */
using System;
using System.Globalization;
using System.Text.Json.Serialization;
using Quanotra.Bacchus.Serialization;

namespace Quanotra.Bacchus
{
	/// <summary>
	/// A calendar day, written "dd.MM.yyyy".
	/// </summary>
	[JsonConverter(typeof(EntryDateTextConverter))]
	public readonly record struct EntryDate : IComparable<EntryDate>
	{
		/// <summary>
		/// Impossible dates, such as month 13 or the 31st of a 30-day month, throw
		/// ArgumentOutOfRangeException from DateOnly.
		/// </summary>
		public EntryDate(int year, int month, int day)
		{
			this.date = new DateOnly(year, month, day);
		}

		/// <summary>
		/// The whole range DateOnly can hold.
		/// </summary>
		public static readonly EntryDate MinValue = new EntryDate(1, 1, 1);
		public static readonly EntryDate MaxValue = new EntryDate(9999, 12, 31);

		public int Year => this.date.Year;

		public int Month => this.date.Month;

		public int Day => this.date.Day;

		public int CompareTo(EntryDate other)
		{
			return this.date.CompareTo(other.date);
		}

		public static bool operator <(EntryDate a, EntryDate b) => a.CompareTo(b) < 0;
		public static bool operator >(EntryDate a, EntryDate b) => a.CompareTo(b) > 0;
		public static bool operator <=(EntryDate a, EntryDate b) => a.CompareTo(b) <= 0;
		public static bool operator >=(EntryDate a, EntryDate b) => a.CompareTo(b) >= 0;

		public override string ToString()
		{
			return this.date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
		}

		public static EntryDate Parse(string text)
		{
			// Parses with the invariant culture and throws FormatException on any other layout.
			var date = DateOnly.ParseExact(text, "d.M.yyyy", CultureInfo.InvariantCulture);
			return new EntryDate(date.Year, date.Month, date.Day);
		}

		private readonly DateOnly date;
	}
}
