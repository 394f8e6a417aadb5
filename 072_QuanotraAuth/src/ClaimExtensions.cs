/*
 * Lookup helpers over any sequence of claims. They match types with ordinal string equality and
 * treat a null sequence as having no claims.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Quanotra.Auth
{
    public static class ClaimExtensions
    {
        public static string GetClaim(this IEnumerable<Claim> claims, string type)
        {
            if (claims == null)
            {
                return null;
            }
            var value = claims.FirstOrDefault(x => x.Type == type);
            // FirstOrDefault yields the default Claim when nothing matches, and only that instance
            // reports IsEmpty, so a miss returns null.
            if (value.IsEmpty())
            {
                return null;
            }
            return value.Value;
        }


        public static IEnumerable<string> GetMails(this IEnumerable<Claim> claims)
        {
            return claims.GetClaims("mail", "persona.mail");
        }


        public static IEnumerable<string> GetClaims(this IEnumerable<Claim> claims, params string[] types)
        {
            if (claims == null)
            {
                return ImmutableList<string>.Empty;
            }
            // The filter is lazy. Claims keep their source order, and a claim is kept when its
            // type equals any of the given types.
            return claims.Where(x => types.Any(t => t == x.Type)).Select(x => x.Value);
        }
    }
}
