/*
 * Reads the refresh token type and user persona role from claims, falling back to Shared and
 * Standard when no value is found. It also decides which token-type changes are allowed. The
 * UserLogin and UserPersona overloads only pick a claim set and hand it on, and the string
 * overloads parse names case-insensitively with Enum.Parse.
 */
namespace Quanotra.Auth;

using System;
using System.Collections.Generic;
using Quanotra.Net.Utilities;

public static class RefreshTokenTypeExtensions
{
    public static RefreshTokenType GetRefreshTokenType(this UserLogin login)
    {
        ArgumentNullException.ThrowIfNull(login);

        return login.GetActiveClaims().GetRefreshTokenType();
    }

    public static RefreshTokenType GetRefreshTokenType(this UserPersona persona)
    {
        // A missing persona means Shared, and no claim is read.
        return persona is null ? RefreshTokenType.Shared : persona.Claims.GetRefreshTokenType();
    }

    public static RefreshTokenType GetRefreshTokenType(this IEnumerable<ScopedClaim> claims)
    {
        return claims.ParseClaim<RefreshTokenType>("persona.rttype", RefreshTokenType.Shared);
    }

    public static RefreshTokenType GetRefreshTokenType(this IEnumerable<Claim> claims)
    {
        var claimValue = claims.GetClaim("persona.rttype");

        // Null or empty gives Shared. A value that names no member makes Enum.Parse throw
        // ArgumentException.
        return string.IsNullOrEmpty(claimValue)
            ? RefreshTokenType.Shared
            : (RefreshTokenType)Enum.Parse(typeof(RefreshTokenType), claimValue, true);
    }

    public static RefreshTokenType GetRefreshTokenType(this ScopedClaim claim)
    {
        ArgumentNullException.ThrowIfNull(claim);

        // Reads this one claim's value without checking the claim's type.
        var claimValue = claim.Claim.Value;

        return string.IsNullOrEmpty(claimValue)
            ? RefreshTokenType.Shared
            : (RefreshTokenType)Enum.Parse(typeof(RefreshTokenType), claimValue, true);
    }

    public static UserPersonaRole GetUserPersonaRole(this IEnumerable<Claim> claims)
    {
        return claims.ParseClaim<UserPersonaRole>(
            "persona.urole",
            UserPersonaRole.Standard
        );
    }

    public static UserPersonaRole GetUserPersonaRole(this AuthorizationPersona persona)
    {
        // A missing persona maps to None, unlike the claim overloads, which fall back to Standard.
        // Only persona claims are read, not common ones.
        return persona is null
            ? UserPersonaRole.None
            : persona.PersonaClaims.ParseClaim(
                "persona.urole",
                UserPersonaRole.Standard
            );
    }

    public static UserPersonaRole GetUserPersonaRole(this IEnumerable<ScopedClaim> claims)
    {
        return claims.ParseClaim<UserPersonaRole>(
            "persona.urole",
            UserPersonaRole.Standard
        );
    }

    public static bool CanTransitionTo(this RefreshTokenType a, RefreshTokenType b)
    {
        // Arms are tried in order. Anything may become Unique, Unique may become nothing else, any
        // other type may become Lax, Shared may become anything, and Lax may not become Shared. A
        // pair that reaches the last arm throws.
        return (a, b) switch
        {
            (_, RefreshTokenType.Unique) => true,
            (RefreshTokenType.Unique, _) => false,
            (_, RefreshTokenType.Lax) => true,
            (RefreshTokenType.Shared, _) => true,
            (RefreshTokenType.Lax, _) => false,
            _ => throw new NotImplementedException($"Transition from {a} to {b} is not implemented"),
        };
    }
}
