/*
 * An immutable major.minor version value that supports value equality, ordering and
 * invariant-culture text conversion. Parse reads the same "major.minor" form that ToString writes,
 * so a version round-trips through text. Equality and the hash code both use the two parts, and
 * the ordering operators compare the major part first and the minor part only when the majors
 * match.
 */
using System;
using System.Globalization;

namespace Quanotra.Banking.Infrastructure.Implementation.Migration
{
	internal class ModelVersion : System.IEquatable<ModelVersion>
	{
		public ModelVersion(int major, int minor)
		{
			this.Major = major;
			this.Minor = minor;
		}

		public int Major { get; }
		public int Minor { get; }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", this.Major, this.Minor);
		}

		public static bool operator ==(ModelVersion a, ModelVersion b)
		{
			// Two null operands are equal, and a null operand never equals a non-null one, so null
			// checks with == do not call Equals on null.
			return object.ReferenceEquals(a, null) ? object.ReferenceEquals(b, null) : a.Equals(b);
		}

		public static bool operator !=(ModelVersion a, ModelVersion b)
		{
			return !(a == b);
		}

		public static bool operator >(ModelVersion a, ModelVersion b)
		{
			// Major decides first: 2.0 > 1.9 is true even though 0 < 9, while 1.3 > 1.2 is decided
			// by the minor part.
			return (a.Major > b.Major || ((a.Major == b.Major) && a.Minor > b.Minor));
		}

		public static bool operator <(ModelVersion a, ModelVersion b)
		{
			return (a.Major < b.Major || ((a.Major == b.Major) && a.Minor < b.Minor));
		}

		public static ModelVersion Parse(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				// Whitespace-only text is rejected here too, not only null or empty text.
				throw new ArgumentNullException("text");
			}

			string[] parts = text.Split('.');

			// Texts such as "1" or "1.2.3" split into one or three parts and are rejected;
			// non-numeric parts fail later in int.Parse.
			if (parts.Length != 2)
			{
				throw new FormatException("Model version has not format major.minor");
			}

			return new ModelVersion(
				int.Parse(parts[0], CultureInfo.InvariantCulture),
				int.Parse(parts[1], CultureInfo.InvariantCulture));
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as ModelVersion);
		}

		public bool Equals(ModelVersion other)
		{
			return !object.ReferenceEquals(other, null)
				&& this.Major == other.Major
				&& this.Minor == other.Minor;
		}

		public override int GetHashCode()
		{
			var hashCode = 317314336;
			// Both parts feed the hash, so versions that are equal under Equals always produce the
			// same hash code.
			hashCode = (hashCode * -1521134295) + this.Major.GetHashCode();
			hashCode = (hashCode * -1521134295) + this.Minor.GetHashCode();
			return hashCode;
		}
	}
}
