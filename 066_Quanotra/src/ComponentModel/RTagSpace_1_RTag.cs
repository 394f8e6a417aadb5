/*
 * A TEnum value paired with a revision range, where a null Revision marks a null tag; RTagSpace
 * uses it both as a cache key and as a lookup result.
 */
using System;

namespace Quanotra.ComponentModel
{
    public struct RTag<TEnum> : IEquatable<RTag<TEnum>>
        where TEnum : struct
    {
        public readonly IRange Revision;
        public readonly TEnum  Value;

        public static implicit operator TEnum(RTag<TEnum> source)
        {
            // Converting a null tag to TEnum throws InvalidOperationException, whereas the TEnum?
            // conversion below yields null.
            if (source.IsNull)
            {
                throw new InvalidOperationException ();
            }

            return source.Value;
        }

        public static implicit operator TEnum?(RTag<TEnum> source)
        {
            return source.IsNull ? default (TEnum?) : source.Value;
        }

        public RTag(int revision, TEnum value)
            : this (Range.Create(revision), value)
        {
        }

        public RTag(IRange revision, TEnum value)
        {
            this.Revision       = revision;
            this.Value          = value;
        }

        public bool IsNull
        {
            get { return this.Revision == null; }
        }

        /// <summary>
        /// Match, hashing and equality all dereference Revision, so they need a tag whose revision
        /// is set.
        /// </summary>
        public bool Match(int revision)
        {
            return this.Revision.Contains (revision);
        }

        public bool Match(IRange revision)
        {
            return !Range.IsEmpty (this.Revision.Intersect (revision));
        }

        /// <summary>
        /// Only a null tag changes: it receives space.LastRevision(Value). A tag that has a
        /// revision is returned as is.
        /// </summary>
        public RTag<TEnum> EnsureRevision(RTagSpace<TEnum> space)
        {
            if (this.Revision == null)
            {
                return new RTag<TEnum> (space.LastRevision (this.Value), this.Value);
            }

            return this;
        }

        #region Object Overrides

        public override string ToString()
        {
            return string.Format ("{0} : {1}", Range.ToStringSafe (this.Revision), this.Value);
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode () ^ this.Revision.GetHashCode ();
        }

        public override bool Equals(object obj)
        {
            return obj is RTag<TEnum> && Equals ((RTag<TEnum>) obj);
        }

        #endregion

        #region IEquatable<RTag<TEnum>> Members

        public bool Equals(RTag<TEnum> other)
        {
            return this.Value.Equals (other.Value) && this.Revision.Equals (other.Revision);
        }

        #endregion
    }
}
