/*
 * Helpers over RefreshToken. They provide an expiry check against the minimum lifetime and a
 * thumbprint of encoded user id, a dot and token id, with a parser that splits it back.
 */
namespace Quanotra.Auth;

using System;
using Quanotra.Net.Utilities;

public static class RefreshTokenExtensions
{
    public static bool AboutToExpire(this RefreshToken token, IUnixClock clock)
    {
        if (token == null)
        {
            throw new ArgumentNullException(nameof(token));
        }

        if (clock == null)
        {
            throw new ArgumentNullException(nameof(clock));
        }

        // The comparison is strict. With the 15-day minimum, a token expiring in 10 days is about
        // to expire, but one expiring in exactly 15 or in 20 days is not.
        return token.ExpirationTime < clock.Now + RefreshToken.MinimumLifeTimeSeconds;
    }

    public static string GetThumbprint(this RefreshToken token)
    {
        if (token == null)
        {
            throw new ArgumentNullException(nameof(token));
        }

        return Base64UrlConverter.Encode(token.UserId) + "." + token.TokenId;
    }

    public static void GetLoginAndTokenId(this string thumbprint, out Guid userId, out string tokenId)
    {
        if (thumbprint == null)
        {
            throw new ArgumentNullException(nameof(thumbprint));
        }

        var parts = thumbprint.Split('.');

        // Splitting on every dot means a thumbprint parses only when neither part contains a dot
        // itself. Any other part count throws FormatException.
        if (parts.Length != 2)
        {
            throw new FormatException("Invalid refresh token format.");
        }

        userId = Base64UrlConverter.DecodeGuid(parts[0]);
        tokenId = parts[1];
    }
}
