/*
 * Holds an ordered, immutable list of claims that serializes to JSON through
 * ClaimCollectionConverter. Changes go through AddOrUpdate and Remove. These return a new
 * collection, or the same instance when nothing changes, and act only on the first claim of a
 * given type. Duplicate types can still enter through the constructor or From.
 */
using Quanotra.Auth.JsonConverters;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;


namespace Quanotra.Auth
{
    [JsonConverter(typeof(ClaimCollectionConverter))]
    public sealed class ClaimCollection : IReadOnlyList<Claim>
    {
        public static readonly ClaimCollection Empty = new ClaimCollection(ImmutableList<Claim>.Empty);

        private readonly ImmutableList<Claim> claims;


        public ClaimCollection(IEnumerable<Claim> claims)
        {
            // The input is copied into an immutable list, so later changes to a mutable source do
            // not reach the collection.
            this.claims = ImmutableList.ToImmutableList<Claim>(claims);
        }

        public Claim this[int index] => this.claims[index];


        public int Count => this.claims.Count;


        ///////////////////////////////////////////////////////////////////////////
        #region Instance Methods

        public ImmutableList<Claim> ToImmutableList()
        {
            return this.claims;
        }

        public bool IsEmpty()
        {
            return this.claims.Count == 0;
        }

        public IEnumerator<Claim> GetEnumerator()
        {
            return this.claims.GetEnumerator();
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.claims.GetEnumerator();
        }

        #endregion

        ///////////////////////////////////////////////////////////////////////////
        #region Static Methods

        public static ClaimCollection From(IEnumerable<Claim> claims)
        {
            return new ClaimCollection(ImmutableList.ToImmutableList<Claim>(claims));
        }


        /// <summary>
        /// Each string must be "type:value". Parsing runs while the immutable list is built, so a
        /// bad entry throws here rather than during later enumeration.
        /// </summary>
        public static ClaimCollection From(params string[] claims)
        {
            return From(claims.Select(x => Claim.Parse(x)));
        }

        #endregion


        #region Other Methods

        public ClaimCollection AddOrUpdate(string type, string value)
        {
            var index = this.claims.FindIndex(x => x.Type == type);
            if (index < 0)
            {
                return new ClaimCollection(this.claims.Add(new Claim(type, value)));
            }
            // An unchanged value returns the same instance, and no new list is allocated.
            if (this.claims[index].Value == value)
            {
                return this;
            }
            // Replacing the claim at the found index keeps it in its original position instead of
            // moving it to the end.
            return new ClaimCollection(this.claims.RemoveAt(index).Insert(index, new Claim(type, value)));
        }


        public ClaimCollection Remove(string type)
        {
            var index = this.claims.FindIndex(x => x.Type == type);
            if (index < 0)
            {
                return this;
            }
            var list = this.claims.RemoveAt(index);
            // A list that becomes empty maps to the shared Empty instance.
            if (list.Count == 0)
            {
                return Empty;
            }
            return new ClaimCollection(list);
        }

        #endregion
    }
}
