/*
 * Maps a ClaimCollection to a JSON object with one property per claim, named by the claim's type
 * and holding its value, and reads that shape back.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace Quanotra.Auth.JsonConverters
{
    public sealed class ClaimCollectionConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ClaimCollection);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            var properties = jObject.Properties();
            // Each property becomes a claim in document order. A property name containing ':' or a
            // null value makes the Claim constructor throw.
            var claims = properties.Select(p => new Claim(p.Name, (string)p.Value));
            var result = ClaimCollection.From(claims);
            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var o = (ClaimCollection)value;
            // Types become property names in collection order.
            var items = o.Select(x => new JProperty(x.Type, x.Value)).ToArray();
            var jObject = new JObject(items);
            jObject.WriteTo(writer);
        }
    }
}
