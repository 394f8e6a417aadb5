namespace Quanotra.Auth;

public sealed record AuthenticationMode(bool RequestRefreshToken)
{
    /// <summary>
    /// Both Default and Empty request a refresh token, and each access returns a new instance.
    /// </summary>
    public static AuthenticationMode Default => new (RequestRefreshToken: true);

    public static AuthenticationMode Empty => new (RequestRefreshToken: true);
}
