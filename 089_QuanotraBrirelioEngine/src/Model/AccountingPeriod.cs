/*
 * An accounting period is held as a date moved to the start of its month or year. Only the two
 * nested kinds define value equality, hashing and display text, so the base class keeps reference
 * equality.
 */
using System;

namespace Quanotra.Brirelio.Engine.Model
{
	public class AccountingPeriod
	{
		public AccountingPeriod(DateTime value)
		{
			this.value = value;
		}

		protected DateTime Value { get { return this.value; } }

		public sealed class Month : AccountingPeriod, IEquatable<Month>
		{
			public Month(DateTime value)
				: base(new DateTime(value.Year, value.Month, 1)) { }

			public bool Equals(Month other)
			{
				return other != null
					? other.Value.Year == this.Value.Year &&
					  other.Value.Month == this.Value.Month
					: false;
			}

			public override string ToString()
			{
				return this.Value.ToString("y");
			}

			public override int GetHashCode()
			{
				return this.Value.Year.GetHashCode() ^ this.Value.Month.GetHashCode();
			}

			public sealed override bool Equals(object obj)
			{
				// A Year or a plain base period becomes null in this cast, so it never equals a
				// Month.
				return this.Equals(obj as Month);
			}
		}

		public sealed class Year : AccountingPeriod, IEquatable<Year>
		{
			public Year(int year)
				: base(new DateTime(year, 1, 1)) { }

			public Year(DateTime value)
				: base(new DateTime(value.Year, 1, 1)) { }

			public bool Equals(Year other)
			{
				return other != null
					? other.Value.Year == this.Value.Year
					: false;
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
				return this.Equals(obj as Year);
			}
		}

		private readonly DateTime value;
	}
}
