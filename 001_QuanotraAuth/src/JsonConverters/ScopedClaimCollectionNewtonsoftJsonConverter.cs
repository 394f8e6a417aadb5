/*
 * Reads and writes a ScopedClaimCollection with Newtonsoft.Json, using the same tab-separated
 * value layout as the System.Text.Json converter. ReadJson passes each property's string to
 * ParseValue for the claim value and to ParseScopes for the filter. WriteJson builds each string
 * with GetValue, so these three helpers define the format between them.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Quanotra.Auth.JsonConverters
{
    public sealed class ScopedClaimCollectionNewtonsoftJsonConverter : Newtonsoft.Json.JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ScopedClaimCollection);
        }

        public override object ReadJson
        (
            Newtonsoft.Json.JsonReader reader,
            Type objectType,
            object? existingValue,
            Newtonsoft.Json.JsonSerializer serializer
        )
        {
            // Each property value is cast to a string and parsed twice, once by each helper. A
            // JSON null value yields an empty claim value and an empty filter.
            return new ScopedClaimCollection
            (
                 from p in JObject.Load(reader).Properties()
                 select new ScopedClaim(new Claim(p.Name, ParseValue((string)p.Value)), ParseScopes((string)p.Value))
           );
        }

        public override void WriteJson
        (
            Newtonsoft.Json.JsonWriter writer,
            object? value,
            Newtonsoft.Json.JsonSerializer serializer
        )
        {
            if (value is null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var properties = from x in ((ScopedClaimCollection)value).Claims
                             select new JProperty(x.Claim.Type, GetValue(x));

            // As in the claim converter, repeated claim types make the JObject constructor throw.
            new JObject(properties.ToArray()).WriteTo(writer);
        }

        internal static string ParseValue(string? value)
        {
            if (value is null)
            {
                return "";
            }

            // For "read\tapi", n is 4 and the result is "read".
            var n = value.IndexOf('\t', StringComparison.Ordinal);

            // Pas de valeurs multiples
            if (n < 0)
            {
                // ... retourne la valeur telle quelle
                return value;
            }

            // ... retourne uniquement la première valeur
            return value.Substring(0, n);
        }

        internal static ResourceScopeCollection ParseScopes(string? value)
        {
            if(value is null)
            {
                return ResourceScopeCollection.Empty;
            }

            // Unlike the System.Text.Json reader, this drops empty segments: "v\t\tapi" gives the
            // single scope "api", and "v\t" gives a collection with no scopes.
            var n = value.IndexOf('\t', StringComparison.Ordinal);

            // Pas de valeurs multiples
            if (n < 0)
            {
                return ResourceScopeCollection.Empty;
            }

            // ... retourne uniquement les filtres s'il y en a
            return new ResourceScopeCollection
            (
                value.Split('\t')
                    .Skip(1)
                    .Where(x => x.Length != 0)
                     .Select(x => new ResourceScope(x))
            );
        }

        internal static string GetValue(ScopedClaim claim)
        {
            if (claim.Filter.IsEmpty())
            {
                return claim.Claim.Value;
            }
            
            // Scopes are joined by their ToString text. With value "x" and scopes "a" and "b", the
            // result is "x\ta\tb", and ParseValue turns it back into "x".
            var filter = String.Join("\t", claim.Filter.Scopes.Select(x => x.ToString()));
            
            return claim.Claim.Value + '\t' + filter;
        }
    }
}
