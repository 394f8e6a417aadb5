/*
 * Represents one type/value pair whose text form is "type:value". The constructor therefore
 * forbids ':' in the type, and Parse splits at the first colon. A default instance (Empty) has
 * null fields. The properties turn those nulls into empty strings, and IsEmpty tells that instance
 * apart from any constructed claim, whose type is never null or empty. Equality and hashing go
 * through the coalesced properties with ordinal string comparison.
 */
using System;

namespace Quanotra.Auth
{
    public readonly struct Claim : IEquatable<Claim>
    {
        /// <summary>
        /// This is the default struct value, with both fields null, and no constructor call can
        /// produce it.
        /// </summary>
        public static readonly Claim Empty;
        private readonly string type;
        private readonly string value;

        public Claim(string type, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            if (string.IsNullOrEmpty(type))
            {
                throw new ArgumentNullException(nameof(type));
            }
            // A colon in the type would make Parse split the ToString output at the wrong place.
            if (type.Contains(':', StringComparison.Ordinal))
            {
                throw new FormatException("Type may not contain ':' character.");
            }
            this.type = type;
            this.value = value;
        }


        ///////////////////////////////////////////////////////////////////////////
        #region Properties

        public string Type => this.type ?? "";


        public string Value => this.value ?? "";


        #endregion

        ///////////////////////////////////////////////////////////////////////////
        #region Instance Methods

        public bool IsEmpty()
        {
            return this.type == null;
        }

        public override bool Equals(object obj)
        {
            if (obj is Claim that)
            {
                return Equals(that);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // The value's hash is multiplied by 43 before the XOR, so a claim and its swapped
            // type/value counterpart do not simply hash alike.
            return (this.Type.GetHashCode(StringComparison.Ordinal) ^ 43 * this.Value.GetHashCode(StringComparison.Ordinal));
        }

        public bool Equals(Claim other)
        {
            return this.Type == other.Type && this.Value == other.Value;
        }

        public static bool operator ==(Claim a, Claim b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Claim a, Claim b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            // This uses the raw fields, so Empty prints as ":".
            return this.type + ':' + this.value;
        }

        #endregion

        ///////////////////////////////////////////////////////////////////////////
        #region Static Methods

        public static Claim Parse(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            var index = value.IndexOf(':', StringComparison.Ordinal);
            // An index of -1 means there is no colon and 0 means an empty type, so both are
            // rejected. For "mail:a:b" the index is 4, which gives type "mail" and value "a:b".
            if (index <= 0)
            {
                throw new FormatException("Invalid format for user claim.");
            }
            return new Claim(value.Substring(0, index), value.Substring(index + 1));
        }

        #endregion
    }
}
