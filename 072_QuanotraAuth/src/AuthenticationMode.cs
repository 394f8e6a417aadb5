namespace Quanotra.Auth;

public sealed record AuthenticationMode(bool RequestRefreshToken)
{
    /// <summary>
    /// Default requests a refresh token and Empty does not, and each access returns a new instance.
    /// </summary>
    public static AuthenticationMode Default => new (RequestRefreshToken: true);

    public static AuthenticationMode Empty => new (RequestRefreshToken: false);
}
