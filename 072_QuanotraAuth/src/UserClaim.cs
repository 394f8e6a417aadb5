/*
 * Represents one immutable type/value claim whose text form is the type, a colon, then the value.
 * The constructor forbids colons in the type, so Parse can split at the first colon and read back
 * what ToString wrote.
 */
using System;
using Newtonsoft.Json;

namespace Quanotra.Auth
{
    public struct UserClaim : IEquatable<UserClaim>
    {
        /// <summary>
        /// This field keeps its default value, so both fields are null and IsEmpty is true. The
        /// constructor cannot produce such a value, because it rejects an empty type.
        /// </summary>
        public static UserClaim Empty;
        private readonly string? type;
        private readonly string? value;

        public UserClaim(string type, string? value)
        {
            if (string.IsNullOrEmpty(type))
            {
                throw new ArgumentNullException(nameof(type));
            }

            if (type.Contains(":"))
            {
                throw new FormatException("Type may not contain ':' character.");
            }
            
            this.type = type;
            this.value = value;
        }

        public string Type
        {
            get
            {
                return this.type ?? "";
            }
        }

        public string Value
        {
            get
            {
                return this.value ?? "";
            }
        }

        [JsonIgnore]
        public bool IsEmpty
        {
            get
            {
                return this.type == null;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is UserClaim)
            {
                var other = (UserClaim)obj;
                return this.Equals(other);
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // Multiplication binds before XOR, so this is the Type hash XOR (43 times the Value
            // hash).
            return this.Type.GetHashCode() ^ 43 * this.Value.GetHashCode();
        }

        public bool Equals(UserClaim other)
        {
            return this.Type == other.Type && this.Value == other.Value;
        }

        public override string ToString()
        {
            return this.type + ":" + this.value;
        }

        public static UserClaim Parse(string value)
        {
            int colon = value.IndexOf(':');
            // A check of colon <= 0 rejects both a missing colon and an empty type, such as ":x".
            if (colon <= 0)
            {
                throw new FormatException("Invalid format for user claim.");
            }
            return new UserClaim(value.Substring(0, colon), value.Substring(colon + 1));
        }
    }
}
