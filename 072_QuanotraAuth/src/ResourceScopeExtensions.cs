/*
 * Checks that a resource scope contains every expected token and throws AuthorizationException
 * naming the first one that is absent. The WebToken overload turns the token into a ResourceScope
 * with ResourceScope.FromScope and hands it to the ResourceScope overload.
 */
using System;

namespace Quanotra.Auth
{
	public static class ResourceScopeExtensions
	{
		public static void ValidateScope(this WebToken webToken, params string[] expectedTokens)
		{
			if (webToken is null)
			{
				throw new ArgumentNullException(nameof(webToken));
			}
			if (expectedTokens is null)
			{
				throw new ArgumentNullException(nameof(expectedTokens));
			}

			ValidateScope(ResourceScope.FromScope(webToken), expectedTokens);
		}

		public static void ValidateScope(this ResourceScope resourceScope, params string[] expectedTokens)
		{
			if (resourceScope is null)
			{
				throw new ArgumentNullException(nameof(resourceScope));
			}
			if (expectedTokens is null)
			{
				throw new ArgumentNullException(nameof(expectedTokens));
			}

			// Tokens are checked in argument order, so only the first missing token is reported.
			// An empty list always passes.
			foreach (var token in expectedTokens)
			{
				if (resourceScope.ContainsToken(token))
				{
					continue;
				}

				throw new AuthorizationException($"Missing token {token} in scope");
			}
		}
	}
}
