/*
 * Filters personae by role. ShowAll keeps every persona, ShowOnlyStandard keeps only Standard
 * ones, and any other filter value keeps none.
 */
namespace Quanotra.Auth;

using System.Collections.Generic;
using System.Linq;
using Quanotra.Net.Utilities;

public static class AuthorizationPersonaeExtensions
{
    public static IEnumerable<AuthorizationPersona> Matches(
        this IEnumerable<AuthorizationPersona> personae,
        UserPersonaRoleFilter filter
    )
    {
        // The role is read from the persona's own claims, with Standard as the fallback.
        return personae.Where(x => Matches(filter, x.GetUserPersonaRole()));
    }

    internal static bool Matches(UserPersonaRoleFilter filter, UserPersonaRole role)
    {
        return filter switch
        {
            UserPersonaRoleFilter.ShowAll => true,
            UserPersonaRoleFilter.ShowOnlyStandard => role == UserPersonaRole.Standard,
            _ => false,
        };
    }
}
