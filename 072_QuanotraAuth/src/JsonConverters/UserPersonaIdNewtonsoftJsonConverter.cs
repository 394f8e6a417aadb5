/*
 * Converts a UserPersonaId with Newtonsoft.Json: it is written as its ToString text and read back
 * through UserPersonaId.Parse.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Quanotra.Auth.JsonConverters
{
    public sealed class UserPersonaIdNewtonsoftJsonConverter : JsonConverter<UserPersonaId>
    {
        public override UserPersonaId ReadJson(
            JsonReader reader,
            Type objectType,
            UserPersonaId existingValue,
            bool hasExistingValue,
            JsonSerializer serializer)
        {
            // A null reader or null token value becomes an empty string, so the result then
            // depends on how Parse handles empty input.
            var value = (string?)reader?.Value ?? "";

            return UserPersonaId.Parse(value);
        }

        public override void WriteJson(JsonWriter writer, UserPersonaId value, JsonSerializer serializer)
        {
            writer?.WriteValue(value.ToString());
        }
    }
}
