/*
 * Lookup helpers for a UserIdentity's credentials and personae, plus helpers that merge claims
 * into a List<Claim>. The merge keeps at most one claim per Type: the claim already in the list,
 * or the earliest one added, wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Auth
{
	public static class UserExtensions
	{
		public static bool FindCredential(this UserIdentity userIdentity, string login, out UserCredential credential)
		{
			if (userIdentity is null)
			{
				throw new ArgumentNullException(nameof(userIdentity));
			}

			credential = userIdentity.Credentials.FirstOrDefault(x => x.Login == login);

			return credential != null;
		}

		public static bool FindPersona(this UserIdentity userIdentity, int personaId, out UserPersona persona)
		{
			if (userIdentity is null)
			{
				throw new ArgumentNullException(nameof(userIdentity));
			}

			// Searches all of the identity's personae. Persona id 0 never matches, as FindPersona
			// below shows.
			persona = FindPersona(userIdentity.Personae, personaId);

			return persona != null;
		}

		public static UserPersona FindPersona(this IEnumerable<UserPersona> userPersonae, int personaId)
		{
			// Id 0 is treated as no persona: it returns null even if a persona with Id 0 existed.
			if (personaId == 0)
			{
				return null;
			}

			return userPersonae.FirstOrDefault(x => x.Id == personaId);
		}

		public static void AddMissingClaims(this List<Claim> claims, IEnumerable<Claim> otherClaims)
		{
			// A null source adds nothing. Claims are added in order, so an earlier claim of a Type
			// blocks later ones.
			if (otherClaims != null)
			{
				foreach (var claim in otherClaims)
				{
					AddMissingClaim(claims, claim);
				}
			}
		}

		public static void AddMissingClaims(this List<Claim> claims, IEnumerable<ScopedClaim> otherClaims)
		{
			if (otherClaims != null)
			{
				foreach (var claim in otherClaims)
				{
					AddMissingClaim(claims, claim.Claim);
				}
			}
		}

		public static bool AddMissingClaim(this List<Claim> claims, Claim claim)
		{
			if (claims is null)
			{
				throw new ArgumentNullException(nameof(claims));
			}

			// Claims are matched by Type alone. Adding (mail, b) to [(mail, a)] returns false and
			// leaves the list as it was.
			if (claims.FindIndex(x => x.Type == claim.Type) < 0)
			{
				claims.Add(claim);
				return true;
			}

			return false;
		}

		public static bool AddMissingClaim(this List<Claim> claims, string type, string value)
		{
			// A null value adds nothing and reports false, just as a duplicate Type does.
			return value is null ? false : AddMissingClaim(claims, new Claim(type, value));
		}
	}
}
