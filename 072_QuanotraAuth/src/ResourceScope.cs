/*
 * Represents a set of scope tokens that can be held either as one space-separated string or as a
 * list of tokens, with the other forms built lazily on first access and then cached. A
 * string-built instance splits itself into a token array and an immutable hash set when Tokens or
 * Set is first read. A token-built instance joins its tokens into the string when Scope is first
 * read. Membership, subset, intersection and equality checks all read through these accessors, and
 * equality ignores token order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using Quanotra.Auth.JsonConverters;
using Quanotra.Net.Utilities;
using Newtonsoft.Json;


namespace Quanotra.Auth
{
    [JsonConverter(typeof(ResourceScopeConverter))]
    public sealed class ResourceScope
        : IEquatable<ResourceScope>
    {


        /// <summary>
        /// Backs the shared Empty instance, with all three forms already filled so no lazy
        /// population runs for it.
        /// </summary>
        private ResourceScope()
        {
            this.scope = "";
            this.tokens = System.Array.Empty<string>();
            this.set = ImmutableHashSet<string>.Empty;
        }


        /// <summary>
        /// Keeps only the string; Tokens and Set stay null until first read, and a null string
        /// later yields no tokens.
        /// </summary>
        public ResourceScope(string scope)
        {
            this.scope  = scope;
            this.tokens = null;
            this.set    = null;
        }


        /// <summary>
        /// ToArray makes a new array, so later changes to the source sequence don't affect this
        /// scope; Scope is joined only when read.
        /// </summary>
        public ResourceScope(IEnumerable<string> tokens)
        {
            this.scope  = null;
            this.tokens = tokens.ToArray ();
            this.set    = this.tokens.ToImmutableHashSet ();
        }


        /// <summary>
        /// Returns the cached array when present, otherwise splits the scope string once and caches
        /// the result.
        /// </summary>
        public IReadOnlyList<string> Tokens
        {
            get
            {
                return this.tokens ?? PopulateTokens ();
            }
        }


        public ImmutableHashSet<string> Set
        {
            get
            {
                return this.set ?? PopulateSet ();
            }
        }


        public string Scope
        {
            get
            {
                return this.scope ?? PopulateScope ();
            }
        }


        public bool ContainsToken(string token)
        {
            return this.Set.Contains (token);
        }


        public bool IsSubsetOf(ResourceScope other)
        {
            if (other == null)
            {
                throw new ArgumentNullException (nameof (other));
            }

            var otherSet = other.Set;

            var tokens = this.Tokens;

            if (tokens.Count > otherSet.Count)
            {
                // cannot be a subset because there are fewer tokens in the other set

                return false;
            }

            // Order is irrelevant: "read write" is a subset of "write read admin".
            foreach (var token in tokens)
            {
                if (otherSet.Contains (token) == false)
                {
                    return false;
                }
            }

            return true;
        }


        public ResourceScope Intersect(ResourceScope other)
        {
            if (other == null)
            {
                throw new ArgumentNullException (nameof (other));
            }

            var otherSet = other.Set;

            var tokens = this.Tokens;
            var count  = tokens.Count;

            // Keeps this scope's token order; e.g. "a b c" intersected with "c b d" gives tokens
            // b, c and Scope "b c".
            var result = new List<string> (count);

            foreach (var token in tokens)
            {
                if (otherSet.Contains (token) == true)
                {
                    result.Add (token);
                }
            }

            if (result.Count == count)
            {
                // the result has the same number of tokens as the original one, so nothing was removed: we can
                // reuse the same instance

                return this;
            }
            else
            {
                return new ResourceScope (result);
            }
        }


        public bool Equals(ResourceScope other)
        {
           if (Object.ReferenceEquals (this, other))
            {
                // the two objects are actually the same instance

                return true;
            }

            if (other == null)
            {
                return false;
            }

            // Fast path for identical strings; different strings such as "a b" and "b a" fall
            // through to the set comparison below.
            if (this.Scope == other.Scope)
            {
                return true;
            }

            var mySet    = this.Set;
            var tokens   = other.Tokens;
            var count    = mySet.Count;

            // Comparing sizes first lets the loop below only check that each of the other's tokens
            // is in this set.
            if (count != tokens.Count)
            {
                return false;
            }

            foreach (var token in tokens)
            {
                if (mySet.Contains (token) == false)
                {
                    return false;
                }
            }

            return true;
        }


        public override int GetHashCode()
        {
            // XOR of each token's ordinal hash does not depend on token order, matching Equals,
            // which treats "a b" and "b a" as equal.
            var hash = 0;

            foreach (var token in Tokens)
            {
                hash ^= token.GetHashCode (StringComparison.Ordinal);
            }

            return hash;
        }


        public override bool Equals(object obj)
        {
            return obj is ResourceScope s && Equals (s);
        }


        public override string ToString()
        {
            return this.Scope;
        }


        public static ResourceScope FromScope(string scope)
        {
            // Null and empty both map to the shared Empty instance instead of a new scope.
            if ((scope == null) ||
                (scope == ""))
            {
                return Empty;
            }

            return new ResourceScope (scope);
        }


        public static ResourceScope FromScope(WebToken webToken)
        {
            if (webToken == null)
            {
                throw new ArgumentNullException (nameof (webToken));
            }

            // The scope claim value goes through the string overload, so a null or empty claim
            // yields Empty.
            var scopeClaim = webToken.Claims.GetClaim ("scope");

            return FromScope (scopeClaim);
        }


        private string[] PopulateTokens()
        {
            if (this.tokens != null)
            {
                // there was probably a race-condition and it got populated since the start of this method

                return this.tokens;
            }

            PopulateTokensAndSet ();

            return this.tokens;
        }


        private ImmutableHashSet<string> PopulateSet()
        {
            if (this.set != null)
            {
                // there was probably a race-condition and it got populated since the start of this method

                return this.set;
            }

            PopulateTokensAndSet ();

            return this.set;
        }


        private string[] PopulateTokensAndSet()
        {
            var scope  = this.scope;
            // Splits on single spaces: "read write" gives read and write, "a  b" gives a, an empty
            // token and b; a null scope gives no tokens.
            var tokens = scope == null ? System.Array.Empty<string>() : scope.Split (' ');
            var set    = tokens.ToImmutableHashSet ();

            this.set = set;
            // The fence orders the two stores so the set is written before the token array is
            // published.
            System.Threading.Interlocked.MemoryBarrier ();
            this.tokens = tokens;

            return tokens;
        }


        private string PopulateScope()
        {
            if (this.scope != null)
            {
                // there was probably a race-condition and it got populated since the start of this method

                return this.scope;
            }

            // Joins with single spaces, e.g. tokens a and b give "a b"; the result is cached in
            // scope.
            this.scope = string.Join (" ", this.tokens);

            return this.scope;
        }


        /// <summary>
        /// Shared instance returned by FromScope for null or empty input.
        /// </summary>
        public static readonly ResourceScope Empty = new ResourceScope();


        /// <summary>
        /// Each form is filled on demand from the others by the Populate methods and then cached.
        /// </summary>
        private string scope;
        private string[] tokens;
        private ImmutableHashSet<string> set;


    }

}
