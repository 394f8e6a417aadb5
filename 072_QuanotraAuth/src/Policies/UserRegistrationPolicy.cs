/*
 * Holds the single PKCE code verifier for a user registration and reuses the password-reset
 * 60-minute delay, so changing that delay changes both policies. Create issues the verifier from
 * the clock, and the static Factory does the same through the credential-policy factory interface.
 */
using Quanotra.Net.Json;
using Quanotra.Net.Utilities;

namespace Quanotra.Auth.Policies;
[RuntimeType("9584440f-463a-4f56-b180-8b09c094a330")]
public sealed class UserRegistrationPolicy : IUserCredentialPolicy {
    public UserRegistrationPolicy(PkceCodeVerifier codeVerifier) {
        this.CodeVerifier = codeVerifier;
    }

    public PkceCodeVerifier CodeVerifier { get; }

    public static IUserCredentialPolicyFactory Factory { get; } = new FactoryImplementation();

    /// <summary>
    /// Reports disabled, whereas the password-reset policy reports enabled.
    /// </summary>
    public bool IsEnabled() => false;
    public string GetChallenge() => this.CodeVerifier.Challenge;

    public bool IsExpired(UnixSeconds time) {
        var notBefore = time - PasswordResetPolicy.ExpirationDelay;
        return this.CodeVerifier.IssuedAt < notBefore;
    }

    public bool VerifyChallenge(IUnixClock unixClock, string challenge) {
        var notBefore = unixClock.Since(PasswordResetPolicy.ExpirationDelay); // <= expired
        // Both the PKCE match and an issue time strictly after the cutoff are required; the PKCE
        // check is evaluated first.
        return Pkce.Verify(this.CodeVerifier.Verifier, challenge, this.CodeVerifier.Method) && this.CodeVerifier.IssuedAt > notBefore;
    }

    public static UserRegistrationPolicy Create(IUnixClock unixClock) {
        return new UserRegistrationPolicy(Pkce.CreateCodeVerifier(unixClock));
    }

    private class FactoryImplementation : IUserCredentialPolicyFactory {
        public IUserCredentialPolicy Create(IUnixClock unixClock) => UserRegistrationPolicy.Create(unixClock);
    }
}
