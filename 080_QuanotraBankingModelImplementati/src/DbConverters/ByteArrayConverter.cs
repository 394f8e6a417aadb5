/*
 * Reads a JSON token back into a byte array. It accepts a native bytes token, null, a base64
 * string, or an object that holds base64 text under "$binary". Any other token type throws.
 * CanWrite is false, so Json.NET serializes byte arrays its own way and this converter is used
 * only for reading.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Quanotra.Banking.Model.Implementation.DbConverters
{
  internal sealed class ByteArrayConverter :
    JsonConverter
  {
    public override bool CanConvert(Type objectType)
    {
      return objectType == typeof(byte[]);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      JToken jtoken = JToken.Load(reader);

      switch (jtoken.Type)
      {
        case JTokenType.Bytes:
          return jtoken.ToObject<byte[]>();

        case JTokenType.Null:
          return null;

        case JTokenType.Object:
          // An object such as {"$binary":"AQID"} decodes to the bytes 1, 2 and 3. If the key is
          // absent, the lookup yields null and the read ends in an exception.
          return System.Convert.FromBase64String(jtoken["$binary"].ToString());

        case JTokenType.String:
          return System.Convert.FromBase64String(jtoken.ToString());

        default:
          throw new JsonSerializationException("Unexpected token type: " + jtoken.Type.ToString());
      }
    }

    public override bool CanWrite
    {
      get
      {
        return false;
      }
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      throw new NotSupportedException();
    }
  }
}
