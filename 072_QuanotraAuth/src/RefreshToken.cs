/*
 * Models a refresh token issued to a user login. Create draws a random id, copies the user id,
 * login and persona id, stamps the clock's current time and rejects a scope the persona does not
 * cover. Equality compares every property. The hash uses only token id, user, login and persona,
 * which stays consistent because equal tokens share those values. The static spans fix token
 * lifetimes, and AboutToExpire uses the 15-day minimum.
 */
namespace Quanotra.Auth;

using System;
using System.Text;
using Quanotra.Net.Utilities;

/// <summary>
/// Represents a user login token.
/// </summary>
public sealed class RefreshToken(
    string tokenId,
    Guid userId,
    string login,
    int personaId,
    UnixSeconds issuedAt,
    UnixSeconds expirationTime,
    ResourceScope scope
) : IEquatable<RefreshToken>
{
    public string TokenId { get; } = tokenId;

    public Guid UserId { get; } = userId;

    public string Login { get; } = login;

    public int PersonaId { get; } = personaId;

    public UnixSeconds ExpirationTime { get; } = expirationTime;

    public UnixSeconds IssuedAt { get; } = issuedAt;

    public ResourceScope Scope { get; } = scope;

    public static RefreshToken Create(
        IUnixClock clock,
        UserLogin userLogin,
        UnixSeconds expirationTime,
        ResourceScope scope
    )
    {
        if (clock == null)
        {
            throw new ArgumentNullException(nameof(clock));
        }

        if (userLogin == null)
        {
            throw new ArgumentNullException(nameof(userLogin));
        }

        // 20 random bytes, encoded. This id later forms the part of the thumbprint after the dot.
        var tokenId = Base64UrlConverter.Encode(TrulyRandom.GetBytes(RefreshTokenSize));
        var id = userLogin.Identity.Id;
        var login = userLogin.Credential.Login;
        // A login without a persona gets persona id 0.
        var personaId = userLogin.Persona?.Id ?? 0;
        var now = clock.Now;

        // The token is built only once the persona covers the requested scope. Otherwise the
        // caller gets InvalidScope.
        if (!userLogin.Persona.MatchesRequiredScope(scope))
        {
            throw new AuthorizationException(AuthorizationError.InvalidScope);
        }

        return new RefreshToken(tokenId, id, login, personaId, now, expirationTime, scope);
    }

    public bool Equals(RefreshToken other)
    {
        if (ReferenceEquals(other, this))
        {
            return true;
        }

        if (other is null)
        {
            return false;
        }

        return this.TokenId == other.TokenId
            && this.UserId == other.UserId
            && this.Login == other.Login
            && this.PersonaId == other.PersonaId
            && this.ExpirationTime == other.ExpirationTime
            && this.IssuedAt == other.IssuedAt
            && this.Scope.Equals(other.Scope);
    }

    public override bool Equals(object obj)
    {
        return obj is RefreshToken other && this.Equals(other);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(this.TokenId, this.UserId, this.Login, this.PersonaId);
    }

    /// <summary>
    /// These are 30, 120 and 15 days plus 5 minutes; for example, 30 * 24 * 3600 = 2,592,000
    /// seconds.
    /// </summary>
    public static readonly TimeSpan DefaultLifeTimeSeconds = TimeSpan.FromSeconds(30 * 24 * 3600);
    public static readonly TimeSpan ExtendedLifeTimeSeconds = TimeSpan.FromSeconds(120 * 24 * 3600);
    public static readonly TimeSpan MinimumLifeTimeSeconds = TimeSpan.FromSeconds(15 * 24 * 3600);
    public static readonly TimeSpan TokenLifeTimeSeconds = TimeSpan.FromSeconds(5 * 60);
    public static readonly int RefreshTokenSize = 20;
}
