/*
 * Reads decimal and nullable decimal values from JSON and never writes them. It accepts integer
 * and float tokens, invariant-culture strings, or an object carrying the number text under
 * "$numberDecimal". A null token is accepted only for the nullable target, and any other token
 * type throws JsonSerializationException.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;

namespace Quanotra.Banking.Model.Implementation.DbConverters
{
  internal sealed class DecimalConverter :
    JsonConverter
  {
    public override bool CanConvert(Type objectType)
    {
      return objectType == typeof(decimal) || objectType == typeof(decimal?);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      JToken jtoken = JToken.Load(reader);

      switch (jtoken.Type)
      {
        case JTokenType.Float:
        case JTokenType.Integer:
          // Integer and float tokens both go through ToObject, so the tokens 5 and 5.25 come back
          // as the decimals 5 and 5.25.
          return jtoken.ToObject<decimal>();

        case JTokenType.String:
          // With the invariant culture, a dot is always the decimal separator, whatever the host
          // culture is.
          return decimal.Parse(jtoken.ToString(), CultureInfo.InvariantCulture);

        case JTokenType.Null:
          if (objectType == typeof(decimal?))
          {
            return null;
          }
          // For plain decimal, a null token breaks out to the exception below instead of returning
          // zero.
          break;

        case JTokenType.Object:
          // Parsed with the invariant culture, like the string case.
          return decimal.Parse(jtoken["$numberDecimal"].ToString(), CultureInfo.InvariantCulture);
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
