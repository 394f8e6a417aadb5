using System;
using Newtonsoft.Json;

namespace Quanotra.Auth.JsonConverters
{
    /// <summary>
    /// Writes a resource scope as its space-separated string.
    /// </summary>
    public sealed class ResourceScopeConverter : JsonConverter<ResourceScope>
    {
        public override ResourceScope ReadJson(JsonReader reader, Type objectType, ResourceScope existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return ResourceScope.FromScope((string)reader.Value);
        }

        public override void WriteJson(JsonWriter writer, ResourceScope value, JsonSerializer serializer)
        {
            writer.WriteValue(value.Scope);
        }
    }
}
