/*
 * Reads and writes a ClaimCollection with System.Text.Json as one flat JSON object: each claim
 * becomes a property named by its type, with its value as a string. Read builds the list in
 * document order and Write emits claims in list order, so a round trip keeps the order.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Quanotra.Auth.JsonConverters
{
    public sealed class ClaimCollectionConverter
        : JsonConverter<ClaimCollection>
    {
        public override ClaimCollection Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException("Expected object start not found in ClaimCollection");
            }

            // first claim or end of object
            reader.Read();

            // An empty object returns the shared Empty instance without allocating a list.
            if (reader.TokenType == JsonTokenType.EndObject)
            {
                return ClaimCollection.Empty;
            }

            var claims = new System.Collections.Generic.List<Claim>();

            // Each pass starts on a property name and reads one token past the value, so the final
            // Read lands on EndObject, where System.Text.Json expects a converter to leave the
            // reader.
            while (reader.TokenType != JsonTokenType.EndObject)
            {
                var type = reader.GetString() ?? throw new JsonException("Mising type on claim");
                reader.Read();

                var value = reader.GetString() ?? throw new JsonException("Mising value on claim");
                reader.Read();

                claims.Add(new Claim(type, value));
            }

            return ClaimCollection.From(claims);
        }

        public override void Write(Utf8JsonWriter writer, ClaimCollection value, JsonSerializerOptions options)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            var collection = (ClaimCollection?) value;
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            writer.WriteStartObject();

            foreach (var x in collection.ToImmutableList())
            {
                // Claims that share a type are each written, which produces repeated property
                // names.
                writer.WriteString(x.Type, x.Value);
            }

            writer.WriteEndObject();
        }
    }
}
