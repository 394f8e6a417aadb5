/*
 * Matches a persona against a required scope, which holds when that scope is a subset of the
 * persona's own scope. With swaps a persona's claims while keeping its Id.
 */
namespace Quanotra.Auth
{
	using System;

	public static class UserPersonaExtensions
	{
		public static bool MatchesRequiredScope(this UserPersona that, ResourceScope requiredScope)
		{
			ArgumentNullException.ThrowIfNull(requiredScope);

			// A null persona matches any scope.
			if (that is null)
			{
				return true;
			}

			return requiredScope.IsSubsetOf(that.GetResourceScope());
		}

		public static UserPersona With(this UserPersona that, ScopedClaims claims)
		{
			ArgumentNullException.ThrowIfNull(that);

			// Returns the same persona when the claims are unchanged. Otherwise the new persona
			// recomputes its scope from the new claims.
			if (that.Claims == claims)
			{
				return that;
			}

			return new UserPersona(that.Id, claims);
		}
	}
}
