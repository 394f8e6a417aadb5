/*
 * Maps a UserClaimCollection to a flat JSON object with one property per claim, named by its type,
 * and reads such an object back in property order.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Auth.JsonConverters
{
    public class UserClaimCollectionConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(UserClaimCollection);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Property names pass through the UserClaim constructor, so an empty name or one
            // containing ':' throws while reading.
            return UserClaimCollection.From(JObject.Load(reader)
                .Properties()
                .Select(p => new UserClaim(p.Name, (string)p.Value)));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            object[] props = ((UserClaimCollection)value).Select(x => new JProperty(x.Type, x.Value)).ToArray();
            new JObject(props).WriteTo(writer);
        }
    }
}
