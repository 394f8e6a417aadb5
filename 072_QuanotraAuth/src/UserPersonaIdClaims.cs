/*
 * Pairs a user persona id with scoped claims; the pair counts as empty only when both parts are
 * empty.
 */
namespace Quanotra.Auth;

public readonly record struct UserPersonaIdClaims(UserPersonaId User, ScopedClaims Claims) {
    public static readonly UserPersonaIdClaims Empty = new UserPersonaIdClaims(UserPersonaId.Empty, ScopedClaims.Empty);

    public bool IsEmpty() => User.IsEmpty() && Claims.IsEmpty();

    public bool IsNotEmpty() => !IsEmpty();
}
