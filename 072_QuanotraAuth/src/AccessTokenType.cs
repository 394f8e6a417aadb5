/*
 * Declares the kinds of access token, with Bearer as the only member.
 */
namespace Quanotra.Auth;

public enum AccessTokenType {
    Bearer
}
