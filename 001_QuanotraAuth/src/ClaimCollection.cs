using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using Quanotra.Auth.JsonConverters;

namespace Quanotra.Auth
{
    /// <summary>
    /// Represent an immutable collection of claims.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(ClaimCollectionNewtonsoftJsonConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(ClaimCollectionConverter))]
    public sealed class ClaimCollection :

        IReadOnlyList<Claim>,
        IReadOnlyCollection<Claim>

    {
        public ClaimCollection
        (
            IEnumerable<Claim> claims
        )
        {
            // Copies the sequence into an immutable list once, so later changes to the caller's
            // source never show through; a null sequence throws here.
            this.claims = claims.ToImmutableList ();
        }


        /// <summary>
        /// The empty claim collection.
        /// </summary>
        public static readonly ClaimCollection Empty =
            new ClaimCollection
            (
                ImmutableList<Claim>.Empty
            );


        /// <summary>
        /// Gets the <see cref="Claim"/> at the specified index.
        /// </summary>
        /// <value>
        /// The <see cref="Claim"/>.
        /// </value>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public Claim					this[int index]
		{
            get
			{
                return this.claims[index];
			}
		}

        /// <summary>
        /// Gets the number of elements in the collection.
        /// </summary>
        /// <returns>
        /// The number of elements in the collection. This number does not include the number of elements in any nested list or dictionary.
        /// </returns>
        public int                      Count
		{
            get
			{
                return this.claims.Count;
			}
		}


        /// <summary>
        /// Converts this instance to a immutable list.
        /// </summary>
        /// <returns>An immutable list.</returns>
        public ImmutableList<Claim>	ToImmutableList()
		{
            return this.claims;
		}


        /// <summary>
        /// Determines whether this instance is empty.
        /// </summary>
        /// <returns><c>true</c> if this instance is empty; otherwise, <c>false</c>.</returns>
        public bool                     IsEmpty()
		{
            return this.Count == 0;
		}

        /// <summary>
        /// Except the specified types from the claims.
        /// </summary>
        /// <param name="types">The types.</param>
        /// <returns>The claims which do not match the specified types.</returns>
        public IEnumerable<Claim>       Except(ImmutableHashSet<string> types)
		{
            if (types is null)
			{
                throw new ArgumentNullException(nameof(types));
			}

            // Deferred query over the immutable list: it is evaluated when enumerated, but the
            // list it reads never changes, and the order of the kept claims is preserved.
            return from claim in this.claims
                   where !types.Contains(claim.Type)
                   select claim;
		}

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string          ToString()
		{
            // Claims are joined with tabs, the same separator Parse splits on, so a claim whose
            // own text holds a tab will not round-trip.
            return string.Join('\t', this.claims.Select(x => x.ToString()));
		}

        /// <summary>
        /// Parses the specified string to a claim collection.
        /// </summary>
        /// <param name="value">The string containing the claims.</param>
        /// <returns>The parsed claims.</returns>
        public static ClaimCollection   Parse(string value)
		{
            if (value is null)
			{
                throw new ArgumentNullException(nameof(value));
			}

            // An empty string still splits into one empty piece, so Claim.Parse is called once
            // with "" rather than yielding an empty collection.
            return ClaimCollection.From
            (
                from pair in value.Split('\t')
                select Claim.Parse(pair)
            );
        }


        #region IReadOnlyList<Claim> Members

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<Claim> GetEnumerator()
        {
            return this.claims.GetEnumerator();
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.claims.GetEnumerator();
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Creates a new claim collection from the specified claims.
        /// </summary>
        /// <param name="claims">The claims.</param>
        /// <returns>A claim collection.</returns>
        public static ClaimCollection From(IEnumerable<Claim> claims)
        {
            // The input is enumerated exactly once; when it is already an immutable list,
            // ToImmutableList returns it rather than copying.
            return new ClaimCollection(claims.ToImmutableList());
        }

        /// <summary>
        /// Creates a new claim collection from the specified claims.
        /// </summary>
        /// <param name="claims">The claims.</param>
        /// <returns>A claim collection.</returns>
        public static ClaimCollection From(params Claim[] claims)
        {
            // The cast picks the IEnumerable overload; without it this call would resolve back to
            // itself and recurse.
            return ClaimCollection.From((IEnumerable<Claim>) claims);
        }

        /// <summary>
        /// Creates a new claim collection from the specified claims.
        /// </summary>
        /// <param name="claims">The claims.</param>
        /// <returns>A claim collection.</returns>
        public static ClaimCollection From(params string[] claims)
        {
            return ClaimCollection.From
            (
                from claim in claims
                select Claim.Parse (claim)
            );
        }

        /// <summary>
        /// Creates a new claim collection from the specified claims.
        /// </summary>
        /// <param name="claims">The claims.</param>
        /// <returns>A claim collection.</returns>
        public static ClaimCollection From(IDictionary<string, string> claims)
        {
            // Dictionary order is not guaranteed, so the claim order follows whatever order the
            // dictionary enumerates in.
            return ClaimCollection.From
            (
                from pair in claims
                select new Claim(pair.Key, pair.Value)
            );
        }

        #endregion

        #region AddOrUpdate Methods

        /// <summary>
        /// Adds or updates the specified claim.
        /// </summary>
        /// <param name="type">The claim type.</param>
        /// <param name="value">The value.</param>
        /// <returns>The updated collection of claims.</returns>
        public ClaimCollection AddOrUpdate(string type, string value)
        {
            // Only the first claim of a type is matched; any later duplicates of that type stay
            // untouched.
            int index = this.claims
                .FindIndex(x => x.Type == type);

            if (index < 0)
            {
                return new ClaimCollection
                (
                    this.claims.Add
                    (
                        new Claim(type, value)
                    )
                );
            }

            // An unchanged value returns the same instance, so callers can detect "no change" by
            // reference.
            if (this.claims[index].Value == value)
            {
                return this;
            }

            // Replacing at the same index keeps the claim's position, so ToString and JSON output
            // order stay stable.
            return new ClaimCollection
            (
                this.claims
                    .RemoveAt(index)
                    .Insert(index, new Claim(type, value))
            );
        }

        /// <summary>
        /// Adds or updates the specified claims.
        /// </summary>
        /// <param name="other">Other list of claims.</param>
        /// <returns>The updated collection of claims.</returns>
        public ClaimCollection AddOrUpdate(ClaimCollection other)
        {
            if (other is null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            var claims = this;

            // Claims are applied in order, so when other holds a type twice, the later value wins.
            foreach (var claim in other)
            {
                claims = claims.AddOrUpdate
                (
                    claim.Type,
                    claim.Value
                );
            }

            return claims;
        }

        /// <summary>
        /// Removes the specified type of claim if it exists.
        /// </summary>
        /// <param name="type">The type of claim which is requested for removal.</param>
        /// <returns>The updated collection of claims.</returns>
        public ClaimCollection Remove(string type)
        {
            // Only the first claim with this type is removed; duplicates of the same type remain.
            int index = this.claims
                .FindIndex(x => x.Type == type);

            if (index < 0)
            {
                return this;
            }

            var updated = this.claims.RemoveAt(index);

            // Returns the shared Empty instance when the last claim goes, so emptied collections
            // compare by reference with Empty.
            if(updated.Count == 0)
            {
                return ClaimCollection.Empty;
            }

            return new ClaimCollection(updated);
        }

        #endregion

        #region Copy methods

        /// <summary>
        /// Copies this instance to the specified dictionary.
        /// </summary>
        public void CopyTo(IDictionary<string, string> dict)
        {
            if (dict is null)
            {
                throw new ArgumentNullException(nameof(dict));
            }

            foreach (var item in this.claims)
            {
                // The indexer overwrites, so for duplicate types the last claim in the list wins
                // in the dictionary.
                dict[item.Type] = item.Value;
            }
        }

        #endregion

        private readonly ImmutableList<Claim> claims;
    }


    /// <summary>
    /// Resource scope collection.
    /// </summary>
    /// <param name="Scopes">The scopes.</param>

    public record ResourceScopeCollection
        (
            ImmutableList<ResourceScope> Scopes
        )
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceScopeCollection"/> record.
        /// </summary>
        /// <param name="scopes">The scopes.</param>
        public ResourceScopeCollection(IEnumerable<ResourceScope> scopes)
            : this(scopes.ToImmutableList())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceScopeCollection"/> record.
        /// </summary>
        /// <param name="scopes">The scopes.</param>
        public ResourceScopeCollection(params ResourceScope[] scopes)
            : this(scopes.ToImmutableList())
        {
        }


        /// <summary>
        /// Determines whether this instance is subset of the specified scope.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <returns><c>true</c> if this instance is subset of the specified scope; otherwise, <c>false</c>.</returns>
        public bool IsSubsetOf(ResourceScope scope)
        {
            // An empty collection places no restriction, so it counts as a subset of any scope.
            return 
                this.IsEmpty()
                || this.Scopes.Any(x => x.IsSubsetOf(scope));
        }

        /// <summary>
        /// Determines whether the resource scope is empty.
        /// </summary>
        /// <returns><c>true</c> if this instance is empty; otherwise, <c>false</c>.</returns>
        public bool IsEmpty()
        {
            return this.Scopes.Count == 0;
        }


        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // This uses a dot separator for display only; JSON storage uses tabs instead.
            return String.Join("∙", this.Scopes.Select(x => x.Scope));
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // The hash is taken from the list reference, matching Equals below, which compares the
            // lists by reference too.
            return HashCode.Combine(this.Scopes);
        }

        /// <summary>
        /// Determines whether the specified collection is equal to this instance.
        /// </summary>
        /// <param name="other">The other collection.</param>
        /// <returns><c>true</c> if both collections hold the same scope list; otherwise, <c>false</c>.</returns>
        public virtual bool Equals(ResourceScopeCollection? other)
        {
            if (ReferenceEquals(other, this))
            {
                return true;
            }

            if (other is null)
            {
                return false;
            }

            // ImmutableList does not override Equals, so two collections with equal scopes held in
            // different list instances compare unequal.
            return object.Equals(this.Scopes, other.Scopes);
        }

        /// <summary>
        /// The empty resource scope collection.
        /// </summary>
        public static readonly ResourceScopeCollection Empty =
            new ResourceScopeCollection
            (
                ImmutableList<ResourceScope>.Empty
            );
    }




    /// <summary>
    /// Represents a collection of claims with optional 
    /// filter of protected resource URIs.
    /// </summary>
    /// <param name="Claims">The claims.</param>
    [Newtonsoft.Json.JsonConverter(typeof(ScopedClaimCollectionNewtonsoftJsonConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(ScopedClaimCollectionConverter))]
    public record ScopedClaimCollection
        (
            ImmutableList<ScopedClaim> Claims
        )
        :
        IEnumerable<Claim>,
        IEnumerable<ScopedClaim>
    {


        /// <summary>
        /// Initializes a new instance of the <see cref="ScopedClaimCollection"/> record.
        /// </summary>
        /// <param name="claims">The claims.</param>
        public ScopedClaimCollection(IEnumerable<ScopedClaim> claims)
            : this(claims.ToImmutableList())
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ScopedClaimCollection"/> record.
        /// </summary>
        /// <param name="claims">The claims.</param>
        public ScopedClaimCollection(IEnumerable<Claim> claims)
            : this
            ( 
                claims.Select(x => new ScopedClaim(x))
            )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopedClaimCollection"/> record.
        /// </summary>
        /// <param name="claims">The claims.</param>
        public ScopedClaimCollection(params Claim[] claims)
            :	this(claims.Select(x => new ScopedClaim(x)))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopedClaimCollection"/> record.
        /// </summary>
        /// <param name="claims">The claims.</param>
        public ScopedClaimCollection(params string[] claims)
            :	this(claims.Select(x => new ScopedClaim(Claim.Parse(x))))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopedClaimCollection"/> record.
        /// </summary>
        /// <param name="claims">The claims.</param>
        public ScopedClaimCollection(params ScopedClaim[] claims)
            :	this(claims.ToImmutableList())
        {
        }


        /// <summary>
        /// The empty scoped claim collection.
        /// </summary>
        public static readonly ScopedClaimCollection Empty =
            new ScopedClaimCollection
            (
                ImmutableList<ScopedClaim>.Empty
            );


        /// <summary>
        /// Determines whether this instance is empty.
        /// </summary>
        /// <returns><c>true</c> if this instance is empty; otherwise, <c>false</c>.</returns>
        public bool IsEmpty()
        {
            return this.Claims.Count == 0;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Join
            (
                '\t',
                this.Claims.Select(x => x.ToString()) 
            );
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // The hash is taken from the elements in order, matching Equals, which compares the
            // elements in sequence.
            var hash = new HashCode();

            foreach (var claim in this.Claims)
            {
                hash.Add(claim);
            }

            return hash.ToHashCode();
        }

        /// <summary>
        /// Determines whether the specified collection holds the same claims, in the same order.
        /// </summary>
        /// <param name="other">The other collection.</param>
        /// <returns><c>true</c> if both collections hold equal claims; otherwise, <c>false</c>.</returns>
        public virtual bool Equals(ScopedClaimCollection? other)
        {
            if (ReferenceEquals(other, this))
            {
                return true;
            }

            if (other is null)
            {
                return false;
            }

            // Order-sensitive comparison; the same claims in a different order are not equal.
            return other.Claims.SequenceEqual(this.Claims);
        }



        #region AddOrUpdate Method

        /// <summary>
        /// Adds or updates the specified claim.
        /// </summary>
        /// <param name="type">The claim type.</param>
        /// <param name="value">The value.</param>
        /// <param name="filter">An optional resource filter (prefix).</param>
        /// <returns>The updated collection of claims.</returns>
        public ScopedClaimCollection AddOrUpdate
        (
            string type,
            string value,
            ResourceScopeCollection filter
        )
        {
            int index = this.Claims
                .FindIndex(x => x.Claim.Type == type);

            if (index < 0)
            {
                return new ScopedClaimCollection
                (
                    this.Claims.Add
                    (
                        new ScopedClaim(new Claim(type, value), filter)
                    )
                );
            }

            // A change in either the value or the filter replaces the claim; otherwise the same
            // instance is returned.
            if (this.Claims[index].Claim.Value == value && this.Claims[index].Filter.Equals(filter))
            {
                return this;
            }

            return new ScopedClaimCollection
            (
                this.Claims
                    .RemoveAt(index)
                    .Insert(index, new ScopedClaim(new Claim(type, value), filter))
            );
        }

        #endregion

        #region Copy methods

        /// <summary>
        /// Copies this instance to the specified dictionary.
        /// </summary>
        public void CopyTo(IDictionary<string, (string, ResourceScopeCollection)> dict)
        {
            if (dict is null)
            {
                throw new ArgumentNullException(nameof(dict));
            }

            foreach (var item in this.Claims)
            {
                // The indexer overwrites, so the last claim of a duplicated type wins.
                dict[item.Claim.Type] = (item.Claim.Value, item.Filter);
            }
        }

        #endregion

        #region IEnumerable<Claim> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
        /// </returns>
        IEnumerator<Claim> IEnumerable<Claim>.GetEnumerator()
        {
            // Drops the filters and yields only the bare claims, which lets this collection be
            // passed where plain claims are expected.
            return this
                .Claims
                .Select(x => x.Claim)
                .GetEnumerator();
        }

        #endregion

        #region IEnumerable<ScopedClaim> Members

        /// <summary>
        /// Returns an enumerator that iterates through the scoped claims.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<ScopedClaim> GetEnumerator()
        {
            return this.Claims.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Non-generic enumeration yields ScopedClaim items, not bare Claims.
            return this.GetEnumerator();
        }

        #endregion
    }
}
