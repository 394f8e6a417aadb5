/*
 * Holds one issued verifier with its challenge, method and issue time.
 */
namespace Quanotra.Auth;

using Quanotra.Net.Utilities;

public sealed record PkceCodeVerifier(
    UnixSeconds IssuedAt,
    string Verifier,
    string Challenge,
    PkceCodeChallengeMethod Method
);
