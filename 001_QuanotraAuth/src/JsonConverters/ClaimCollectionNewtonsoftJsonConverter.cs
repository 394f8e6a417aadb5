/*
 * Reads and writes a ClaimCollection with Newtonsoft.Json in the same flat object shape as the
 * System.Text.Json converter: the property name is the claim type and the property value is the
 * claim value.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Quanotra.Auth.JsonConverters
{
    public sealed class ClaimCollectionNewtonsoftJsonConverter : Newtonsoft.Json.JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ClaimCollection);
        }

        public override object ReadJson
        (
            Newtonsoft.Json.JsonReader reader,
            Type objectType,
            object? existingValue,
            Newtonsoft.Json.JsonSerializer serializer
        )
        {
           // A JSON null property value becomes an empty claim value instead of failing.
           return ClaimCollection.From
           (
                 from p in JObject.Load(reader).Properties()
                select new Claim(p.Name, (string?) p.Value ?? "")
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

            var properties = from x in (ClaimCollection)value
                             select new JProperty(x.Type, x.Value);

            // JObject rejects repeated property names, so two claims of the same type make this
            // constructor throw.
            new JObject(properties.ToArray()).WriteTo(writer);
        }
    }
}
