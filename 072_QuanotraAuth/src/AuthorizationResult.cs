namespace Quanotra.Auth;

using System;
using System.Text.Json.Serialization;

/// <summary>
/// The response returned by <c>token</c> endpoint on a successful authorization or re-authorization if a refresh token had been requested.
/// </summary>
public sealed class AuthorizationResult
{
    /// <summary>
    /// Every string except the refresh token is required; the refresh token may be null,
    /// as the property's summary calls it optional.
    /// </summary>
    public AuthorizationResult(
        string accessToken,
        string tokenType,
        int expiresIn,
        string refreshToken,
        string scope
    )
    {
        this.AccessToken = accessToken ?? throw new ArgumentNullException(nameof(accessToken));
        this.TokenType = tokenType ?? throw new ArgumentNullException(nameof(tokenType));
        // Seconds; not checked, so zero or negative values pass through.
        this.ExpiresIn = expiresIn;
        this.RefreshToken = refreshToken;
        this.Scope = scope ?? throw new ArgumentNullException(nameof(scope));
    }

    /// <summary>
    /// The response data bound to token.
    /// </summary>
    [JsonPropertyName("access_token")]
    public string AccessToken { get; }

    /// <summary>
    /// The type to be used with access token
    /// </summary>
    [JsonPropertyName("token_type")]
    public string TokenType { get; }

    /// <summary>
    /// The time the token expires in, determined in seconds
    /// </summary>
    [JsonPropertyName("expires_in")]
    public int ExpiresIn { get; }

    /// <summary>
    /// A one time use refresh token eligible for retrieving new auth and refresh tokens
    /// pair. Only if a refresh token was requested.
    /// </summary>
    [JsonPropertyName("refresh_token")]
    public string RefreshToken { get; }

    /// <summary>
    /// The scopes bound to this token as space separated string.
    /// </summary>
    [JsonPropertyName("scope")]
    public string Scope { get; }
}
