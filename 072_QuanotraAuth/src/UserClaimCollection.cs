/*
 * Wraps an immutable list of claims as a read-only list. Its change methods return new collections
 * and leave the original untouched. AddOrUpdate and Remove find a claim by the first matching
 * type. Extension methods look up values in any claim sequence, and the converter attribute makes
 * Newtonsoft write the collection as a flat object.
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
    [JsonConverter(typeof(UserClaimCollectionConverter))]
    public class UserClaimCollection : IReadOnlyList<UserClaim>
    {
        private readonly ImmutableList<UserClaim> claims;

        public UserClaimCollection(ImmutableList<UserClaim> claims)
        {
            this.claims = claims;
        }

        public ImmutableList<UserClaim> ToImmutableList()
        {
            return this.claims;
        }

        public UserClaim this[int index] => this.claims[index];

        public int Count => this.claims.Count;

        public IEnumerator<UserClaim> GetEnumerator()
        {
            return this.claims.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.claims.GetEnumerator();
        }

        public static readonly UserClaimCollection Empty = new UserClaimCollection(ImmutableList<UserClaim>.Empty);

        public static UserClaimCollection From(IEnumerable<UserClaim> claims)
        {
            return new UserClaimCollection(claims.ToImmutableList());
        }

        public static UserClaimCollection From(params string[] claims)
        {
            // Each string is split at its first colon, so "role:admin" gives type role and value
            // admin. A string without a colon throws FormatException.
            return UserClaimCollection.From(claims.Select(x => UserClaim.Parse(x)));
        }

        public UserClaimCollection AddOrUpdate(string type, string value)
        {
            // Only the first claim with this type is considered, and later claims of the same type
            // stay as they are.
            int index = this.claims.FindIndex(x => x.Type == type);
            if (index < 0)
            {
                return new UserClaimCollection(this.claims.Add(new UserClaim(type, value)));
            }
            // If the value is equal, this same instance is returned instead of a new collection.
            if (this.claims[index].Value == value)
            {
                return this;
            }
            else
            {
                // The replacement goes back at the same index, so [a:1, b:2] updated with a=3
                // becomes [a:3, b:2] rather than moving a to the end.
                return new UserClaimCollection(this.claims.RemoveAt(index).Insert(index, new UserClaim(type, value)));
            }
        }

        public UserClaimCollection Remove(string type)
        {
            int index = this.claims.FindIndex(x => x.Type == type);
            if (index < 0)
            {
                return this;
            }
            var claims = this.claims.RemoveAt(index);
            // When the last claim is removed, the shared Empty instance is returned instead of a
            // new one.
            if (claims.Count == 0)
            {
                return UserClaimCollection.Empty;
            }
            return new UserClaimCollection(claims);
        }
    }

    public static class UserClaimExtensions
    {
        public static string? GetClaim(this IEnumerable<UserClaim> claims, string type)
        {
            if (claims == null)
            {
                return null;
            }
            // When nothing matches, FirstOrDefault yields default(UserClaim), whose null type
            // makes IsEmpty true, so the method returns null rather than an empty string.
            UserClaim value = claims.FirstOrDefault(x => x.Type == type);
            if (value.IsEmpty)
            {
                return null;
            }
            return value.Value;
        }

        public static IEnumerable<string> GetMails(this IEnumerable<UserClaim> claims)
        {
            return claims.GetClaims("mail", "persona.mail");
        }

        public static IEnumerable<string> GetClaims(this IEnumerable<UserClaim> claims, params string[] types)
        {
            if (claims == null)
            {
                return ImmutableList<string>.Empty;
            }
            // The filter runs lazily on enumeration and keeps the source order, returning every
            // matching value, repeats included.
            return claims.Where(x => types.Any(t => t == x.Type))
                .Select(x => x.Value);
        }
    }
}
