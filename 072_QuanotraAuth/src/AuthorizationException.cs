/*
 * Attaches an AuthorizationError code to an exception. Constructors given no explicit error use
 * InvalidRequest. Serialization is opt-in, so JSON output holds only the error, written as its
 * enum name under "error". The message and inner exception are left out.
 */
namespace Quanotra.Auth;

using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[JsonObject(MemberSerialization.OptIn)]
public sealed class AuthorizationException : Exception
{
    public AuthorizationException()
        : this(AuthorizationError.InvalidRequest) { }

    public AuthorizationException(string message)
        : this(AuthorizationError.InvalidRequest, message) { }

    public AuthorizationException(string message, Exception innerException)
        : this(AuthorizationError.InvalidRequest, message, innerException) { }

    public AuthorizationException(
        AuthorizationError error,
        string message = null,
        Exception innerException = null
    )
        : base(message, innerException)
    {
        this.Error = error;
    }

    [JsonProperty("error")]
    [JsonConverter(typeof(StringEnumConverter))]
    public AuthorizationError Error { get; }
}
