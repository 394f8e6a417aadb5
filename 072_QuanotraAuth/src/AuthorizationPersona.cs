/*
 * Pairs a persona id with common and persona-specific claims. Create wraps the persona claims in
 * ScopedClaims. The scope comes from the persona claims alone, so common claims never widen it.
 */
namespace Quanotra.Auth;

using System.Collections.Generic;

public sealed record AuthorizationPersona(
    int Id,
    ScopedClaims CommonClaims,
    ScopedClaims PersonaClaims
)
{
    public static AuthorizationPersona Create(
        int id,
        ScopedClaims commonClaims,
        IEnumerable<ScopedClaim> personaClaims
    )
    {
        return new AuthorizationPersona(id, commonClaims, new ScopedClaims(personaClaims));
    }

    public ResourceScope GetScope()
    {
        return this.PersonaClaims.GetScope();
    }
}
