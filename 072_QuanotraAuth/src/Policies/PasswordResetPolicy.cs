/*
 * Holds the PKCE code verifiers issued for one password reset, each usable for 60 minutes after
 * its issue time. Create starts the policy with one verifier from the clock, Add returns a new
 * policy with one more verifier appended and leaves the original unchanged, and VerifyChallenge
 * accepts a challenge that matches any verifier still inside its window.
 */
using System.Collections.Immutable;
using Quanotra.Net.Json;
using Quanotra.Net.Utilities;

namespace Quanotra.Auth.Policies;
[RuntimeType("a688a1e8-6399-4df2-8dae-871dcb57a0df")]
public class PasswordResetPolicy : IUserCredentialPolicy {
    private readonly ImmutableList<PkceCodeVerifier> codeVerifiers;

    public PasswordResetPolicy(IEnumerable<PkceCodeVerifier> codeVerifiers) {
        this.codeVerifiers = codeVerifiers.ToImmutableList();
    }

    public IReadOnlyList<PkceCodeVerifier> CodeVerifiers => this.codeVerifiers;

    public static TimeSpan ExpirationDelay => TimeSpan.FromMinutes(60);

    public static IUserCredentialPolicyFactory Factory { get; } = new FactoryImplementation();

    public bool IsEnabled() => true;
    /// <summary>
    /// Returns the oldest verifier's challenge, because Add appends new verifiers at the end.
    /// </summary>
    public string GetChallenge() => this.codeVerifiers[0].Challenge;

    public PasswordResetPolicy Add(PkceCodeVerifier codeVerifier) {
        return new PasswordResetPolicy(this.codeVerifiers.Add(codeVerifier));
    }

    /// <summary>
    /// Expired only when every verifier was issued strictly before time minus 60 minutes; at 10:00
    /// the cutoff is 09:00, so one verifier issued at 09:30 keeps the policy unexpired.
    /// </summary>
    public bool IsExpired(UnixSeconds time) {
        var notBefore = time - ExpirationDelay;
        return this.codeVerifiers.All(x => x.IssuedAt < notBefore);
    }

    public bool VerifyChallenge(IUnixClock unixClock, string challenge) {
        var notBefore = unixClock.Since(ExpirationDelay); // <= expired
        return this.codeVerifiers.Any(x => x.IssuedAt > notBefore && Pkce.Verify(x.Verifier, challenge, x.Method));
    }

    public static PasswordResetPolicy Create(IUnixClock unixClock) {
        return new PasswordResetPolicy(new PkceCodeVerifier[] { Pkce.CreateCodeVerifier(unixClock) });
    }

    private class FactoryImplementation : IUserCredentialPolicyFactory {
        public IUserCredentialPolicy Create(IUnixClock unixClock) => PasswordResetPolicy.Create(unixClock);
    }
}
