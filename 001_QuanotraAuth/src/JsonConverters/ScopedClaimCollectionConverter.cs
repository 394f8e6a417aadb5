/*
 * Reads and writes a ScopedClaimCollection with System.Text.Json as a flat object keyed by claim
 * type. A claim's resource scopes travel inside its string value: the claim value comes first,
 * then each scope, all separated by tab characters. A claim with an empty filter is written as its
 * bare value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Quanotra.Auth.JsonConverters
{
    public sealed class ScopedClaimCollectionConverter
        : JsonConverter<ScopedClaimCollection>
    {
        public override ScopedClaimCollection Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException("Expected object start not found in ScopedClaimCollection");
            }

            // first claim or end of object
            reader.Read();

            if (reader.TokenType == JsonTokenType.EndObject)
            {
                return ScopedClaimCollection.Empty;
            }

            var claims = new List<ScopedClaim>();

            while (reader.TokenType != JsonTokenType.EndObject)
            {
                var type  = reader.GetString() ?? throw new JsonException("Mising type on claim");
                reader.Read();

                var value = reader.GetString() ?? throw new JsonException("Mising value on claim");
                reader.Read();

                // Only the first tab splits off the value: for "v\tapi\tweb", n is 1, the claim
                // value is "v" and the filter holds the scopes "api" and "web".
                var n = value.IndexOf('\t', StringComparison.Ordinal);

                var filter = ResourceScopeCollection.Empty;

                if(n >= 0)
                {
                    // Split keeps empty segments, so a value ending in a tab, such as "v\t",
                    // yields one scope built from an empty string.
                    var scopes = value.Split('\t')
                        .Skip(1)
                        .Select(x => new ResourceScope(x));

                    value  = value.Substring(0, n);
                    filter = new ResourceScopeCollection(scopes);
                }

                // With no tab, the claim keeps its whole value and the shared empty filter.
                claims.Add(new ScopedClaim(new Claim(type, value), filter));
            }

            return new ScopedClaimCollection(claims);
        }

        public override void Write(Utf8JsonWriter writer, ScopedClaimCollection value, JsonSerializerOptions options)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            var collection = (ScopedClaimCollection ?) value;
            if (value is null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            
            writer.WriteStartObject();

            foreach (var x in collection.Claims)
            {
                // Scopes are joined by their Scope text in the same tab layout that Read splits
                // apart.
                var value1 = (x.Filter.IsEmpty())
                    ? x.Claim.Value
                    : x.Claim.Value + "\t" + String.Join("\t", x.Filter.Scopes.Select(x=>x.Scope));
                                
                writer.WriteString(x.Claim.Type, value1);
            }

            writer.WriteEndObject();
        }
    }
}
