/*
 * Reads Guid and nullable Guid values from JSON and never writes them. It accepts a native Guid
 * token, a string in any form Guid.Parse takes, or an object with the text under "$guid". A null
 * token is accepted only for Guid?, and every other case throws.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Quanotra.Banking.Model.Implementation.DbConverters
{
  internal sealed class GuidConverter :
    JsonConverter
  {
    public override bool CanConvert(Type objectType)
    {
      return objectType == typeof(Guid) || objectType == typeof(Guid?);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      JToken jtoken = JToken.Load(reader);

      switch (jtoken.Type)
      {
        case JTokenType.Guid:
          return jtoken.ToObject<Guid>();

        case JTokenType.String:
          return Guid.Parse(jtoken.ToString());

        case JTokenType.Null:
          if (objectType == typeof(Guid?))
          {
            return null;
          }
          // For a non-nullable Guid, a null token reaches the exception below; it is not turned
          // into Guid.Empty.
          break;

        case JTokenType.Object:
          return Guid.Parse(jtoken["$guid"].ToString());
      }

      throw new JsonSerializationException("Unexpected token type: " + jtoken.Type.ToString());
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
