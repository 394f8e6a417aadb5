/*
 * Resolves a login against a user in a resource scope and filters a user's personae by scope and
 * persona id. It also reads claims from a user, and converts between user Guids and subject
 * strings of the form uid.<base64url>[.personaId]. Select and Filter both rely on
 * MatchesRequiredScope to decide which personae cover a scope.
 */
using Quanotra.Net.Json;
using Quanotra.Net.Json.MigrationStrategies;
using Quanotra.Net.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quanotra.Auth
{
	public static class UserIdentityExtensions
	{
		public static UserLogin Select(this UserIdentity user, string login, ResourceScope resourceScope, int personaId)
		{
			if (user is null)
			{
				throw new ArgumentNullException(nameof(user));
			}

			if (login is null)
			{
				throw new ArgumentNullException(nameof(login));
			}

			if (resourceScope is null)
			{
				throw new ArgumentNullException(nameof(resourceScope));
			}

			if (user.FindCredential(login, out var credential))
			{
				if (credential != null)
				{
					// Only personae whose own scope covers the requested scope are candidates.
					// This filtered set becomes the UserLogin's Personae, which WithPersona later
					// chooses from.
					var personae = user.Personae.Where(p => p.MatchesRequiredScope(resourceScope));
					var persona  = personae.FindPersona(personaId);

					// personaId 0 requests no specific persona and yields a login with a null
					// Persona. A non-zero id must name a matching persona, or the result is null.
					if (personaId == 0 || persona != null)
					{
						return new UserLogin(user, credential, persona, personae);
					}
				}
			}

			return null;
		}

		public static UserIdentity Filter(this UserIdentity user, ResourceScope resourceScope, int personaId)
		{
			if (user is null)
			{
				throw new ArgumentNullException(nameof(user));
			}

			if (resourceScope is null)
			{
				throw new ArgumentNullException(nameof(resourceScope));
			}

			// A persona is kept only if it both covers the scope and, when a non-zero id is
			// requested, has exactly that id; personaId 0 keeps every persona covering the scope.
			var personae = user.Personae
				.Where(p => p.MatchesRequiredScope(resourceScope))
				.Where(x => personaId == 0 || x.Id == personaId)
				.ToArray();

			//	Make sure that if we do not find any persona at all, then the user gets rejected
			//	as a whole; if we do have a requested persona id, we want to filter the list so
			//	that only that persona id remains.

			if (personae.Length == 0)
			{
				return null;
			}

			// WithPersonae keeps LastPersonaId, so filtering personae out never lowers the
			// high-water mark.
			return user.WithPersonae(personae);
		}

		public static string GetCommonClaim(this UserIdentity identity, string type, ResourceScope scope)
		{
			if (identity is null)
			{
				throw new ArgumentNullException(nameof(identity));
			}

			if (type is null)
			{
				throw new ArgumentNullException(nameof(type));
			}

			if (scope is null)
			{
				throw new ArgumentNullException(nameof(scope));
			}

			// Only the common claims are searched here; persona claims are not.
			return identity.CommonClaims.Claims.GetClaim(type, scope);
		}

		public static string GetAnyClaim(this UserIdentity identity, string type, ResourceScope scope)
		{
			if (identity is null)
			{
				throw new ArgumentNullException(nameof(identity));
			}

			if (type is null)
			{
				throw new ArgumentNullException(nameof(type));
			}

			if (scope is null)
			{
				throw new ArgumentNullException(nameof(scope));
			}

			return identity.GetAllScopedClaims().GetClaim(type, scope);
		}

		public static IEnumerable<ScopedClaim> GetAllScopedClaims(this UserIdentity identity)
		{
			if (identity is null)
			{
				throw new ArgumentNullException(nameof(identity));
			}

			// The sequence holds persona claims first, in persona Id order, followed by the common
			// claims.
			return identity.Personae.SelectMany(p => p.Claims.Claims)
				.Concat(identity.CommonClaims.Claims);
		}

		public static string ToSubject(this UserIdentity identity, int personaId = 0)
		{
			if (identity is null)
			{
				throw new ArgumentNullException(nameof(identity));
			}

			return ToSubject(identity.Id, personaId);
		}

		public static string ToSubject(this Guid value, int personaId = 0)
		{
			// With personaId 0 the subject is "uid." plus the base64url form of the Guid. With 7,
			// ".7" is appended.
			if (personaId == 0)
			{
				return "uid." + Base64UrlConverter.Encode(value);
			}
			else
			{
				return "uid." + Base64UrlConverter.Encode(value)
					+ "." +
					personaId.ToString(CultureInfo.InvariantCulture);
			}
		}

		public static Guid FromSubject(this string subject)
		{
			string StripPersonaSuffix(string text)
			{
				// Searching from index 4 skips the dot in the "uid." prefix, so the first dot
				// after it starts the persona suffix.
				var ndx = text.IndexOf('.', 4);

				return ndx < 0 ? text : text.Substring(0, ndx);
			}

			if (subject is null)
			{
				throw new ArgumentNullException(nameof(subject));
			}

			return Base64UrlConverter.DecodeGuid(StripPersonaSuffix(subject), "uid.", "subject user ID");
		}
	}
}
