/*
 * Holds the version number used for optimistic concurrency, wrapping a long where 0 means empty
 * and versions count up from First, which is 1. Equality and hashing compare only the number. JSON
 * goes through OptimisticLockVersionConverter as a bare number.
 */
using Quanotra.Auth.JsonConverters;
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace Quanotra.Auth
{
    [JsonConverter(typeof(OptimisticLockVersionConverter))]
    public readonly struct OptimisticLockVersion : IEquatable<OptimisticLockVersion>
    {
        public static readonly OptimisticLockVersion First = new OptimisticLockVersion(1);
        /// <summary>
        /// This field keeps its default value, so its Value is 0 and IsEmpty is true.
        /// </summary>
        public static readonly OptimisticLockVersion Empty;

        public OptimisticLockVersion(long value)
        {
            this.Value = value;
        }

        public long Value { get; }

        [JsonIgnore]
        public bool IsEmpty => this.Value == 0;

        public static bool operator ==(OptimisticLockVersion a, OptimisticLockVersion b) => a.Value == b.Value;

        public static bool operator !=(OptimisticLockVersion a, OptimisticLockVersion b) => a.Value != b.Value;

        public bool Equals(OptimisticLockVersion other) => this.Value == other.Value;

        public override bool Equals(object obj)
        {
            if(obj is OptimisticLockVersion val)
            {
                return this.Equals(val);
            }

            return false;
        }

        public override int GetHashCode() => this.Value.GetHashCode();

        public OptimisticLockVersion Next()
        {
            // An empty version cannot advance, so a new record must start from First or a parsed
            // value. For example, version 3 yields 4.
            if(this.IsEmpty)
            {
                throw new InvalidOperationException("Empty lock version cannot be incremented.");
            }

            return new OptimisticLockVersion(this.Value + 1L);
        }

        public override string ToString() => this.Value.ToString(CultureInfo.InvariantCulture);

        public static OptimisticLockVersion Parse(string value)
        {
            // Null or empty text yields Empty, which matches how the converter treats JSON null.
            if(string.IsNullOrEmpty(value))
            {
                return Empty;
            }

            // NumberStyles.Integer allows leading and trailing whitespace and a sign, so " 7"
            // parses to 7 and "-2" is accepted, while "0" gives a value equal to Empty.
            if(long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed))
            {
                return new OptimisticLockVersion(parsed);
            }

            throw new FormatException("Invalid format for optimistic lock version.");
        }
    }
}
