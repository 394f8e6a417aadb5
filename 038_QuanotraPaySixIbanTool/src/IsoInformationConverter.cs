/*
 * Lets Json.NET read an IsoInformation value. It loads the object, reads its FormatVersion and
 * deserializes it into the matching IsoInformationV1 to V5 class. Writing is left to the default
 * serializer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Quanotra.Pay.SixIbanTool
{
    internal sealed class IsoInformationConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Exact type match only, so the ToObject calls for the concrete classes below do not
            // come back into this converter.
            return objectType == typeof(IsoInformation);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var item = JToken.Load(reader);
            // A missing or non-numeric FormatVersion makes this cast throw.
            var formatVersion = (int)item["FormatVersion"];

            return formatVersion switch
            {
                1 => item.ToObject<IsoInformationV1>(serializer),
                2 => item.ToObject<IsoInformationV2>(serializer),
                3 => item.ToObject<IsoInformationV3>(serializer),
                4 => item.ToObject<IsoInformationV4>(serializer),
                5 => item.ToObject<IsoInformationV5>(serializer),
                _ => throw new JsonSerializationException("Unexpected format version " + formatVersion),
            };
        }

        /// <summary>
        /// With CanWrite false, Json.NET serializes values itself and never calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
