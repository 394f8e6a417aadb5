using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Auth
{
    public static class ScopedClaimExtensions
    {
        /// <summary>
        /// The resource scope granted by the "scope" claim (space-separated tokens).
        /// </summary>
        public static ResourceScope GetScope(this IEnumerable<ScopedClaim> claims)
        {
            return ResourceScope.FromScope(claims.GetClaim("scope"));
        }

        public static string GetClaim(this IEnumerable<ScopedClaim> claims, string type)
        {
            return claims?.Select(x => x.Claim).GetClaim(type);
        }

        /// <summary>
        /// The value of the first claim of this type whose filter admits the scope, or null.
        /// </summary>
        public static string GetClaim(this IEnumerable<ScopedClaim> claims, string type, ResourceScope scope)
        {
            return claims?.Where(x => x.AppliesTo(scope)).GetClaim(type);
        }

        public static IEnumerable<string> GetMails(this IEnumerable<ScopedClaim> claims, ResourceScope scope)
        {
            return claims.Where(x => x.AppliesTo(scope)).Select(x => x.Claim).GetMails();
        }

        public static T ParseClaim<T>(this IEnumerable<ScopedClaim> claims, string type, T defaultValue) where T : struct, Enum
        {
            return ParseEnum(claims.GetClaim(type), defaultValue);
        }

        public static T ParseClaim<T>(this IEnumerable<Claim> claims, string type, T defaultValue) where T : struct, Enum
        {
            return ParseEnum(claims.GetClaim(type), defaultValue);
        }

        /// <summary>
        /// A missing or empty value gives the default; an unknown name throws.
        /// </summary>
        private static T ParseEnum<T>(string value, T defaultValue) where T : struct, Enum
        {
            return string.IsNullOrEmpty(value) ? defaultValue : Enum.Parse<T>(value, ignoreCase: true);
        }
    }
}
