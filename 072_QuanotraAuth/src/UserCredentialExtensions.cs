/*
 * Lazy helpers over sequences of credentials keyed by Login: drop every credential with a login,
 * find the first one, or replace matches and append when none match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Auth
{
	public static class UserCredentialExtensions
	{
		public static IEnumerable<UserCredential> Remove(this IEnumerable<UserCredential> list, string login)
		{
			// A null login removes nothing; the same sequence comes back unfiltered.
			if (login is null)
			{
				return list;
			}

			return list.Where(x => x.Login != login);
		}

		public static UserCredential Find(this IEnumerable<UserCredential> list, string login)
		{
			if (login is null)
			{
				return null;
			}

			return list.FirstOrDefault(x => x.Login == login);
		}

		/// <summary>
		/// This is an iterator, so its argument checks run only when enumeration starts. Every item
		/// whose Login matches is replaced in place, and the credential is appended at the end only
		/// if nothing matched.
		/// </summary>
		public static IEnumerable<UserCredential> ReplaceOrAdd(this IEnumerable<UserCredential> list, UserCredential credential)
		{
			if (list is null)
			{
				throw new ArgumentNullException(nameof(list));
			}
			if (credential is null)
			{
				throw new ArgumentNullException(nameof(credential));
			}

			bool extendList = true;

			foreach (var item in list)
			{
				if (item.Login == credential.Login)
				{
					yield return credential;
					extendList = false;
				}
				else
				{
					yield return item;
				}
			}

			if (extendList)
			{
				yield return credential;
			}
		}
	}
}
