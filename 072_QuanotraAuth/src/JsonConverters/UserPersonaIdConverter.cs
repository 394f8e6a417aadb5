/*
 * Hooks UserPersonaId.Parse into the shared simple-type JSON converter base.
 */
using Quanotra.Net.Json;

namespace Quanotra.Auth.JsonConverters;

public sealed class UserPersonaIdConverter : JsonSimpleTypeConverter<UserPersonaId> {
    public UserPersonaIdConverter() : base(UserPersonaId.Parse) { }
}
