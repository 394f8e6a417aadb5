/*
 * Helpers on a UserLogin. They list its active claims (the selected persona's claims, then the
 * common claims), find mail addresses for a scope, and switch the selected persona within
 * Personae. They also turn the login into a UserPersonaId or a subject string.
 */
using Quanotra.Net.Utilities;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Auth
{
	public static class UserLoginExtensions
	{
		public static string GetClaim(this UserLogin login, string type)
		{
			return login.GetActiveClaims().GetClaim(type);
		}

		public static IEnumerable<ScopedClaim> GetActiveClaims(this UserLogin login)
		{
			if (login is null)
			{
				throw new ArgumentNullException(nameof(login));
			}

			// The selected persona's claims are yielded before the common claims, so they come
			// first in any lookup over this sequence.
			if (login.Persona != null)
			{
				foreach (var item in login.Persona.Claims.Claims)
				{
					yield return item;
				}
			}
			foreach (var item in login.Identity.CommonClaims.Claims)
			{
				yield return item;
			}
		}

		public static string GetDefaultMail(this UserLogin login, ResourceScope scope)
		{
			if (scope is null)
			{
				throw new ArgumentNullException(nameof(scope));
			}

			return login.GetAllMails(scope).FirstOrDefault();
		}

		public static IEnumerable<string> GetAllMails(this UserLogin login, ResourceScope scope)
		{
			if (scope is null)
			{
				throw new ArgumentNullException(nameof(scope));
			}

			// The first loop covers the active claims. The second covers every persona of the
			// identity, not just Personae, so the selected persona's mails can be yielded a second
			// time.
			foreach (var item in login.GetActiveClaims().GetMails(scope))
			{
				yield return item;
			}

			foreach (var item in login.Identity.Personae.SelectMany(p => p.Claims.Claims.GetMails(scope)))
			{
				yield return item;
			}
		}

		public static UserPersonaId ToUserPersonaId(this UserLogin login)
		{
			if (login is null)
			{
				throw new ArgumentNullException(nameof(login));
			}

			var userId     = login.Identity.Id;
			// A login with no persona maps to persona id 0, which is the base user id.
			var personaId  = login.Persona?.Id ?? 0;

			return new UserPersonaId(userId, personaId);
		}

		public static UserLogin WithPersona(this UserLogin login, UserPersona persona)
		{
			ArgumentNullException.ThrowIfNull(login);
			ArgumentNullException.ThrowIfNull(persona);

			if (ReferenceEquals(login.Persona, persona))
			{
				return login;
			}

			// UserPersona does not override Equals, so Contains succeeds only for the same
			// instance found in Personae.
			if (!login.Personae.Contains(persona))
			{
				throw new InvalidOperationException("Persona does not match personae found in user login");
			}

			return new UserLogin(login.Identity, login.Credential, persona, login.Personae);
		}

		public static UserLogin WithPersona(this UserLogin login, int personaId)
		{
			ArgumentNullException.ThrowIfNull(login);

			var persona = login.Personae.FirstOrDefault(x => x.Id == personaId);

			// An unknown id leaves the login unchanged instead of throwing, unlike the UserPersona
			// overload.
			if (persona == null || ReferenceEquals(login.Persona, persona))
			{
				return login;
			}

			return login.WithPersona(persona);
		}

		public static string ToSubject(this UserLogin login)
		{
			if (login is null)
			{
				throw new ArgumentNullException(nameof(login));
			}

			// Keeps the persona suffix when a persona is selected. ToUserSubject below always
			// gives the bare user subject.
			return login.ToUserPersonaId().ToSubject();
		}

		public static string ToUserSubject(this UserLogin login)
		{
			if (login is null)
			{
				throw new ArgumentNullException(nameof(login));
			}

			return login.ToUserPersonaId().ToUserSubject();
		}
	}
}
