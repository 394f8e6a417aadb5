/*
 * Describes an RSA public key for JWT signatures, with fixed type RSA, use sig and algorithm
 * RS512, identified by a Guid key id. The constructor copies the modulus and exponent into private
 * arrays, the span properties expose them read-only, and ToRSAParameters builds public-only RSA
 * parameters from them, with no private key parts.
 */
using System.Security.Cryptography;

namespace Quanotra.Auth;

/// <summary>
/// Clef Web JSON pour chiffrement/déchiffrement de JWT.
/// </summary>
/// <remarks>
/// https://developer.okta.com/blog/2018/06/28/what-the-heck-is-pkce
/// https://openid.net/specs/openid-connect-core-1_0.html#Signing
/// </remarks>
public sealed class WebKey {
    public WebKey(Guid keyId, ReadOnlySpan<byte> publicKeyModulus, ReadOnlySpan<byte> publicKeyExponent) {
        this.KeyId = keyId;
        // Copying into arrays means later changes to the caller's buffers do not alter the key.
        this.publicKeyModulus = publicKeyModulus.ToArray();
        this.publicKeyExponent = publicKeyExponent.ToArray();
    }

    public string KeyType { get; } = "RSA";

    public Guid KeyId { get; }

    public string Use { get; } = "sig";

    public string Algorithm { get; } = "RS512";

    private readonly byte[] publicKeyModulus;
    private readonly byte[] publicKeyExponent;

    public ReadOnlySpan<byte> PublicKeyModulus => this.publicKeyModulus;

    public ReadOnlySpan<byte> PublicKeyExponent => this.publicKeyExponent;

    public RSAParameters ToRSAParameters() {
        var parameters = new RSAParameters() {
            Exponent = this.publicKeyExponent,
            Modulus = this.publicKeyModulus,
        };

        return parameters;
    }
}
