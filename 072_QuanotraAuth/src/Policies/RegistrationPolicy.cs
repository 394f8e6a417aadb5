/*
 * Keeps one code verifier for its lifetime and checks each incoming challenge against that
 * verifier's value and method through Pkce.Verify. Create builds the verifier from the given
 * clock.
 */
using Quanotra.Net.Utilities;

namespace Quanotra.Auth.Policies
{
    [RuntimeType("9584440f-463a-4f56-b180-8b09c094a330")]
    public class RegistrationPolicy : IUserCredentialPolicy
    {
        public RegistrationPolicy(PkceCodeVerifier codeVerifier)
        {
            this.CodeVerifier = codeVerifier;
        }

        public PkceCodeVerifier CodeVerifier { get; }

        public bool IsEnabled()
        {
            return false;
        }

        public bool VerifyChallenge(string challenge)
        {
            return Pkce.Verify(this.CodeVerifier.Verifier, challenge, this.CodeVerifier.Method);
        }

        public static RegistrationPolicy Create(IUnixClock unixClock)
        {
            // The clock is only handed on to Pkce.CreateCodeVerifier.
            return new RegistrationPolicy(Pkce.CreateCodeVerifier(unixClock));
        }
    }
}
