using System;

namespace Quanotra.Banking.Model
{
    /// <summary>
    /// Enable finer versionning than System.Version.
    /// </summary>
    public class ModelVersion : IEquatable<ModelVersion>
    {
        /// <summary>
        /// Initialize the ModelVersion object
        /// </summary>
        /// <param name="major"></param>
        /// <param name="minor"></param>
        public ModelVersion(int major, int minor)
        {
            this.Major = major;
            this.Minor = minor;
        }

        /// <summary>
        /// Major version
        /// </summary>
        public int Major { get; }

        /// <summary>
        /// Minor version
        /// </summary>
        public int Minor { get; }

        /// <summary>
        /// Get string representation
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", this.Major, this.Minor);
        }

        /// <summary>
        /// Operator to compare two model versions
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator ==(ModelVersion a, ModelVersion b)
        {
            // Two nulls are equal and a null never equals a non-null value. The is-null pattern is
            // needed here because == on a ModelVersion would call this operator again and recurse.
            if (a is null || b is null)
            {
                return ReferenceEquals(a, b);
            }
            return a.Major == b.Major && a.Minor == b.Minor;
        }

        /// <summary>
        /// Operator to compare two model versions
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator !=(ModelVersion a, ModelVersion b)
        {
            if (a is null || b is null)
            {
                return !ReferenceEquals(a, b);
            }
            return a.Major != b.Major || a.Minor != b.Minor;
        }


        /// <summary>
        /// Operator to compare two model versions
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator >(ModelVersion a, ModelVersion b)
        {
            // Major is compared first and Minor only when Majors are equal, so 2.0 > 1.9 is true.
            // Neither operand is checked for null, so a null operand throws
            // NullReferenceException.
            return a.Major > b.Major || a.Major == b.Major && a.Minor > b.Minor;
        }

        /// <summary>
        /// Operator to compare two model versions
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator <(ModelVersion a, ModelVersion b)
        {
            // Same ordering as the > operator, so 1.9 < 2.0 is true and 1.10 < 1.9 is false.
            // Because the parts are compared as integers and not as text, 1.10 counts as the later
            // version.
            return a.Major < b.Major || a.Major == b.Major && a.Minor < b.Minor;
        }

        /// <summary>
        /// Parse text
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static ModelVersion Parse(string text)
        {
            // Null, empty and whitespace text all throw ArgumentNullException, even when the text
            // is not null.
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new ArgumentNullException(nameof(text));
            }
            var splitted = text.Split('.');
            // The text must have exactly one dot. "1.2.3" and "1" throw FormatException, while
            // non-numeric parts such as "a.b" throw from int.Parse.
            if (splitted.Length != 2)
            {
                throw new FormatException("Model version has not format major.minor");
            }
            return new ModelVersion(int.Parse(splitted[0], System.Globalization.CultureInfo.InvariantCulture), int.Parse(splitted[1], System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Check equality
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as ModelVersion);
        }

        /// <summary>
        /// Check equality
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(ModelVersion other)
        {
            // This != goes through the overloaded operator, which handles null through
            // ReferenceEquals, so comparing with null does not recurse.
            return other != null &&
                   this.Major == other.Major &&
                   this.Minor == other.Minor;
        }

        /// <summary>
        /// Compute hash code
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Major and Minor are mixed in order, so 1.2 and 2.1 give different hashes. Equal
            // versions always produce the same hash, in line with Equals.
            int hashCode = 317314336;
            hashCode = hashCode * -1521134295 + this.Major.GetHashCode();
            hashCode = hashCode * -1521134295 + this.Minor.GetHashCode();
            return hashCode;
        }
    }
}
