/*
 * Holds a user's personae together with an optimistic lock version. Create copies the input
 * sequence into an immutable list.
 */
namespace Quanotra.Auth;

using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Quanotra.Net.Utilities;

public sealed record AuthorizationPersonae(
    UserPersonaId UserId,
    ImmutableList<AuthorizationPersona> Personae,
    OptimisticLockVersion Version
)
{
    public static AuthorizationPersonae Create(
        UserPersonaId userId,
        IEnumerable<AuthorizationPersona> personae,
        OptimisticLockVersion version
    )
    {
        return new AuthorizationPersonae(userId, [.. personae], version);
    }

    public IEnumerable<AuthorizationPersona> GetCompatible(ResourceScope scope)
    {
        // Lazy, so it filters again on each enumeration. It keeps personae whose scope contains
        // the requested scope, and yields nothing when no persona covers it.
        return this.Personae.Where(x => scope.IsSubsetOf(x.GetScope()));
    }
}
