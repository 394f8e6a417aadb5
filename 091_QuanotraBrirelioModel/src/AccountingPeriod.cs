/*
 * Represents an accounting period as a date normalised to its start, the first of the month for
 * Month and the first of January for Year. Equality and hashing look only at the year, plus the
 * month for Month, so instances built from any two days of the same period are equal. The base
 * class defines no equality of its own.
 */
using System;

namespace Quanotra.Brirelio.Model
{
	public class AccountingPeriod
	{
		readonly DateTime value;

		public AccountingPeriod(DateTime value)
		{
			this.value = value;
		}

		protected DateTime Value { get { return value; } }

		public sealed class Month : AccountingPeriod, IEquatable<Month>
		{
			/// <summary>
			/// Dropping the day here is what lets Equals and GetHashCode ignore it; any day of a
			/// month yields the same stored value.
			/// </summary>
			public Month(DateTime value) : base(new DateTime(value.Year, value.Month, 1)) { }

			public bool Equals(Month other)
			{
				return other != null && other.Value.Year == this.Value.Year && other.Value.Month == this.Value.Month;
			}

			public override string ToString()
			{
				// The "y" format is the current culture's year-month pattern, so the text varies
				// with culture.
				return this.Value.ToString("y");
			}

			public override int GetHashCode()
			{
				// Int32 hashes to its own value, so equal months always hash alike; collisions
				// between different months are possible but harmless.
				return this.Value.Year.GetHashCode() ^ this.Value.Month.GetHashCode();
			}

			public sealed override bool Equals(object obj)
			{
				return Equals(obj as Month);
			}
		}

		public sealed class Year : AccountingPeriod, IEquatable<Year>
		{
			public Year(int year) : base(new DateTime(year, 1, 1)) { }
			public Year(DateTime value) : base(new DateTime(value.Year, 1, 1)) { }

			public bool Equals(Year other)
			{
				return other != null && other.Value.Year == this.Value.Year;
			}

			public override string ToString()
			{
				return this.Value.ToString("yyyy");
			}

			public override int GetHashCode()
			{
				return this.Value.Year.GetHashCode();
			}

			public sealed override bool Equals(object obj)
			{
				return Equals(obj as Year);
			}
		}
	}
}
