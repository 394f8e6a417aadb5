/*
 * Holds authentication options; each access to Default or Empty builds a new instance, and only
 * Default requests a refresh token.
 */
namespace Quanotra.Auth
{
    public class AuthenticationOptions
    {
        public static AuthenticationOptions Default =>
            new AuthenticationOptions() { RequestRefreshToken = true };

        public static AuthenticationOptions Empty => new AuthenticationOptions();

        public bool RequestRefreshToken { get; init; }
    }
}
