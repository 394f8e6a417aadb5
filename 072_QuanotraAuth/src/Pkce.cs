/*
 * Creates and checks PKCE pairs with the S256 method. CreateCodeVerifier encodes 32 random bytes
 * as the verifier, hashes that encoded text with SHA-256, encodes the digest as the challenge and
 * stamps the clock's time. Verify repeats the hash on a presented verifier and compares the result
 * with a challenge. ValidateLength lets callers reject codes of the wrong length before verifying.
 */
namespace Quanotra.Auth;

using System;
using System.Diagnostics.CodeAnalysis;
using Quanotra.Net.Utilities;

/// <summary>
/// Proof key for code exchange.
/// </summary>
public static class Pkce
{
    /// <summary>
    /// Creates a new <see cref="PkceCodeVerifier" />.
    /// </summary>
    public static PkceCodeVerifier CreateCodeVerifier(IUnixClock unixClock)
    {
        if (unixClock == null)
        {
            throw new ArgumentNullException(nameof(unixClock));
        }

        var verifier = TrulyRandom.GetBytes(32);
        var clientVerifier = Base64UrlConverter.Encode(verifier);
        // The encoded text is hashed, not the raw bytes. Verify hashes the same form, so the two
        // stay in step.
        var hashed = Sha256.ComputeHash(clientVerifier);
        var clientHash = Base64UrlConverter.Encode(hashed);

        return new PkceCodeVerifier(
            unixClock.Now,
            clientVerifier,
            clientHash,
            PkceCodeChallengeMethod.S256
        );
    }

    /// <summary>
    /// Checks that the verifier and challenge values have a valid length.
    /// </summary>
    public static bool ValidateLength([NotNullWhen(true)] string code)
    {
        // 43 is the unpadded base64url length of 32 bytes, the size of both the random verifier
        // and a SHA-256 digest. For null, the lifted comparison null == 43 is false.
        return code?.Length == 43;
    }

    public static bool Verify(
        string verifier,
        string challenge,
        PkceCodeChallengeMethod method
    )
    {
        if (verifier == null)
        {
            throw new ArgumentNullException(nameof(verifier));
        }

        if (challenge == null)
        {
            throw new ArgumentNullException(nameof(challenge));
        }

        // Only S256 is handled. Any other method throws NotSupportedException instead of returning
        // false.
        switch (method)
        {
            case PkceCodeChallengeMethod.S256:
                var hashed = Sha256.ComputeHash(verifier);
                var hashedEncoded = Base64UrlConverter.Encode(hashed);

                return challenge == hashedEncoded;

            default:
                throw new NotSupportedException($"Method {method} is not supported.");
        }
    }

    /// <summary>
    /// Checks the <see cref="P:Quanotra.Auth.PkceCodeVerifier.Verifier" /> against a specific
    /// code challenge.
    /// </summary>
    public static bool Verify(PkceCodeVerifier verifier, string challenge)
    {
        if (verifier == null)
        {
            throw new ArgumentNullException(nameof(verifier));
        }

        if (challenge == null)
        {
            throw new ArgumentNullException(nameof(challenge));
        }

        // Uses the method stored with the verifier, so verifiers from CreateCodeVerifier are
        // checked with S256.
        return Verify(verifier.Verifier, challenge, verifier.Method);
    }
}
