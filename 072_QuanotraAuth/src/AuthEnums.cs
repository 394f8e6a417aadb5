using System.Runtime.Serialization;

namespace Quanotra.Auth
{
    /// <summary>How a persona's refresh tokens may be shared between sessions.</summary>
    public enum RefreshTokenType
    {
        Shared,
        Lax,
        Unique,
    }

    public enum UserPersonaRole
    {
        None,
        Standard,
    }

    public enum UserPersonaRoleFilter
    {
        ShowAll,
        ShowOnlyStandard,
    }

    public enum PkceCodeChallengeMethod
    {
        S256,
    }

    /// <summary>OAuth 2.0 error codes.</summary>
    public enum AuthorizationError
    {
        [EnumMember(Value = "invalid_request")]
        InvalidRequest,

        [EnumMember(Value = "invalid_scope")]
        InvalidScope,
    }
}
