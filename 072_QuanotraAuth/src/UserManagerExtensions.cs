/*
 * Adapters over the user manager interfaces. They fetch an identity by token subject or by Guid;
 * Find returns null, while Get throws NotFoundException. They also resolve a UserLogin from a
 * login name or a refresh token by fetching the user and then calling Select with the scope and
 * persona. TryUpdateUser wraps a synchronous update into the task-based overload.
 */
using Quanotra.Net.Utilities;
using Quanotra.Net.Utilities.Exceptions;

using System;
using System.Threading.Tasks;

namespace Quanotra.Auth
{
	public static class UserManagerExtensions
	{
		public static Task<UserIdentity> GetUserIdentity(this IReadOnlyUserManager that, WebToken token)
		{
			if (that is null)
			{
				throw new ArgumentNullException(nameof(that));
			}

			if (token is null)
			{
				throw new ArgumentNullException(nameof(token));
			}

			// The subject is decoded to the user Guid with any persona suffix dropped, so every
			// persona of a user resolves to the same identity.
			return that.GetUserIdentity(token.Subject.FromSubject());
		}

		public static async Task<UserIdentity> FindUserIdentity(this IReadOnlyUserManager that, Guid id)
		{
			if (that is null)
			{
				throw new ArgumentNullException(nameof(that));
			}

			return await that.TryGetUser(id)
				.ConfigureAwait(false);
		}

		public static async Task<UserIdentity> GetUserIdentity(this IReadOnlyUserManager that, Guid id)
		{
			if (that is null)
			{
				throw new ArgumentNullException(nameof(that));
			}

			var identity = await that.TryGetUser(id)
				.ConfigureAwait(false);

			if (identity != null)
			{
				return identity;
			}

			throw new NotFoundException($"User {id} does not exist.");
		}

		public static async Task<UserLogin> FindUserByLogin(
			this IReadOnlyUserManager that,
			string login,
			ResourceScope resourceScope,
			int personaId)
		{
			if (that is null)
			{
				throw new ArgumentNullException(nameof(that));
			}

			if (login is null)
			{
				throw new ArgumentNullException(nameof(login));
			}

			if (resourceScope is null)
			{
				throw new ArgumentNullException(nameof(resourceScope));
			}

			var user = await that.TryGetUser(login)
				.ConfigureAwait(false);

			if (user != null)
			{
				// Select returns null when the login has no credential or the requested persona
				// does not cover the scope. A null here can therefore mean an unknown user or an
				// unmatched persona.
				return user.Select(login, resourceScope, personaId);
			}

			return null;
		}

		public static Task<UserLogin> FindUserByLogin(this IReadOnlyUserManager that,
			string login,
			string scope = null,
			int personaId = 0)
		{
			// The string scope is converted with ResourceScope.FromScope, and the overload above
			// then null-checks the result.
			return that.FindUserByLogin(login, ResourceScope.FromScope(scope), personaId);
		}

		public static async Task<UserLogin> FindUserByRefreshToken(
			this IReadOnlyUserManager that,
			RefreshToken refreshToken,
			ResourceScope resourceScope)
		{
			if (that is null)
			{
				throw new ArgumentNullException(nameof(that));
			}

			if (refreshToken is null)
			{
				throw new ArgumentNullException(nameof(refreshToken));
			}

			if (resourceScope is null)
			{
				throw new ArgumentNullException(nameof(resourceScope));
			}

			var userId    = refreshToken.UserId;
			var login     = refreshToken.Login;
			var personaId = refreshToken.PersonaId;

			// The user is found by the token's UserId. The token's login must still be one of that
			// user's credentials, and its persona must still cover the scope, or the result is
			// null.
			var user = await that.TryGetUser(userId)
				.ConfigureAwait(false);

			if (user != null)
			{
				var login2 = user.Select(login, resourceScope, personaId);

				return login2;
			}

			return null;
		}

		public static async Task<OptimisticStatusVersion> TryUpdateUser(
			this IUserManager that,
			Guid id,
			Func<UserIdentity, Optimistic<UserIdentity>> update
			)
		{
			if (that is null)
			{
				throw new ArgumentNullException(nameof(that));
			}

			if (update is null)
			{
				throw new ArgumentNullException(nameof(update));
			}

			// Adapts the synchronous update to the task-returning delegate. The lambda's second
			// parameter is ignored.
			return await that.TryUpdateUser(id, (u, s) => Task.FromResult(update(u)))
				.ConfigureAwait(false);
		}
	}
}
