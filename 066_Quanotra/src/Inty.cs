/*
 * Integer wrapper whose two extreme int values act as infinities. Implicit conversions let it mix
 * freely with int. The + and - operators clamp overflowing results to those extremes and leave
 * infinities unchanged. Comparisons, equality and hashing all work on the raw int, so -oo sorts
 * below every finite value and oo sorts above.
 */
using System;
using System.Globalization;

namespace Quanotra
{
	/// <summary>
	/// An integer with a negative and a positive infinity (int.MinValue and int.MaxValue);
	/// adding to or subtracting from an infinity leaves it unchanged.
	/// </summary>
	public struct Inty : IEquatable<Inty>, IComparable<Inty>
	{
		/// <summary>
		/// The infinities take the two extreme ints, so the finite range ends one step inside them,
		/// at MinValue and MaxValue.
		/// </summary>
		public static readonly Inty NegativeInfinity = new Inty (int.MinValue);
		public static readonly Inty PositiveInfinity = new Inty (int.MaxValue);
		public static readonly Inty MinValue         = new Inty (int.MinValue + 1);
		public static readonly Inty MaxValue         = new Inty (int.MaxValue - 1);

		public Inty(int value)
		{
			this.value = value;
		}

		public bool IsNegativeInfinity
		{
			get { return this.value == int.MinValue; }
		}

		public bool IsPositiveInfinity
		{
			get { return this.value == int.MaxValue; }
		}

		public bool IsInfinity
		{
			get { return this.IsNegativeInfinity || this.IsPositiveInfinity; }
		}

		public static implicit operator Inty(int value)
		{
			return new Inty (value);
		}

		public static implicit operator int(Inty value)
		{
			return value.value;
		}

		public static Inty operator +(Inty a, int b)
		{
			// An infinity absorbs any addend, so PositiveInfinity + (-5) stays PositiveInfinity.
			if (a.IsInfinity)
			{
				return a;
			}

			// Sums beyond the finite values saturate to the matching infinity.
			return new Inty ((int) Math.Max (int.MinValue, Math.Min (int.MaxValue, (long) a.value + b)));
		}

		public static Inty operator -(Inty a, int b)
		{
			// Subtraction reuses + and gets the same clamping. For example, MaxValue - (-1)
			// reaches int.MaxValue, which then reads as PositiveInfinity.
			return a + (-b);
		}

		public static bool operator ==(Inty a, Inty b)
		{
			return a.value == b.value;
		}

		public static bool operator !=(Inty a, Inty b)
		{
			return a.value != b.value;
		}

		public static bool operator <(Inty a, Inty b)
		{
			return a.value < b.value;
		}

		public static bool operator >(Inty a, Inty b)
		{
			return a.value > b.value;
		}

		public static bool operator <=(Inty a, Inty b)
		{
			return a.value <= b.value;
		}

		public static bool operator >=(Inty a, Inty b)
		{
			return a.value >= b.value;
		}

		public int CompareTo(Inty other)
		{
			return this.value.CompareTo (other.value);
		}

		public bool Equals(Inty other)
		{
			return this.value == other.value;
		}

		public override bool Equals(object obj)
		{
			return obj is Inty && this.Equals ((Inty) obj);
		}

		public override int GetHashCode()
		{
			// The raw value is its own hash, which keeps it consistent with Equals.
			return this.value;
		}

		public override string ToString()
		{
			// Infinities print as -oo and oo; finite values use the invariant culture, so the text
			// does not vary with locale.
			if (this.IsNegativeInfinity)
			{
				return "-oo";
			}

			if (this.IsPositiveInfinity)
			{
				return "oo";
			}

			return this.value.ToString (CultureInfo.InvariantCulture);
		}

		private readonly int value;
	}
}
