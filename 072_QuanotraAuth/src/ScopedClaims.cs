using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Quanotra.Auth
{
    /// <summary>
    /// The scoped claims of a user or persona. Stored in JSON like <see cref="ScopedClaimCollection"/>.
    /// </summary>
    [JsonConverter(typeof(ScopedClaimsConverter))]
    [Newtonsoft.Json.JsonConverter(typeof(ScopedClaimsNewtonsoftJsonConverter))]
    public sealed class ScopedClaims : IEnumerable<ScopedClaim>, System.IEquatable<ScopedClaims>
    {
        public ScopedClaims(IEnumerable<ScopedClaim> claims)
        {
            this.Claims = claims?.ToImmutableList() ?? ImmutableList<ScopedClaim>.Empty;
        }

        public ImmutableList<ScopedClaim> Claims { get; }

        public static readonly ScopedClaims Empty = new ScopedClaims(ImmutableList<ScopedClaim>.Empty);

        public bool IsEmpty() => this.Claims.Count == 0;

        public IEnumerator<ScopedClaim> GetEnumerator() => this.Claims.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        public bool Equals(ScopedClaims other) => other is not null && this.Claims.SequenceEqual(other.Claims);

        public override bool Equals(object obj) => obj is ScopedClaims other && this.Equals(other);

        public override int GetHashCode() => this.Claims.Count;
    }

    public sealed class ScopedClaimsConverter : JsonConverter<ScopedClaims>
    {
        public override ScopedClaims Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            return new ScopedClaims(JsonSerializer.Deserialize<ScopedClaimCollection>(ref reader, options).Claims);
        }

        public override void Write(Utf8JsonWriter writer, ScopedClaims value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, new ScopedClaimCollection(value.Claims), options);
        }
    }

    public sealed class ScopedClaimsNewtonsoftJsonConverter : Newtonsoft.Json.JsonConverter<ScopedClaims>
    {
        public override ScopedClaims ReadJson(Newtonsoft.Json.JsonReader reader, System.Type objectType, ScopedClaims existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            return new ScopedClaims(serializer.Deserialize<ScopedClaimCollection>(reader).Claims);
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, ScopedClaims value, Newtonsoft.Json.JsonSerializer serializer)
        {
            serializer.Serialize(writer, new ScopedClaimCollection(value.Claims));
        }
    }
}
