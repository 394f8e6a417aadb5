/*
 * Reads DateTime and nullable DateTime values from JSON and never writes them. It accepts a native
 * date token, a date string parsed with the invariant culture, or an object holding the date text
 * under "$date". A null token is accepted only when the target is nullable; any other token type
 * throws JsonSerializationException.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;

namespace Quanotra.Banking.Model.Implementation.DbConverters
{
  internal sealed class DateConverter :
    JsonConverter
  {
    public override bool CanConvert(Type objectType)
    {
      return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      JToken jtoken = JToken.Load(reader);

      switch (jtoken.Type)
      {
        case JTokenType.Date:
          return jtoken.ToObject<DateTime>();

        case JTokenType.String:
          return DateTime.Parse(jtoken.ToString(), CultureInfo.InvariantCulture);

        // A null token is returned as null only for DateTime?. For plain DateTime the break below
        // drops through to the unexpected-token exception.
        case JTokenType.Null:
          if (objectType == typeof(DateTime?))
          {
            return null;
          }
          break;

        case JTokenType.Object:
          try
          {
            // The "$date" text is read as UTC, tagged as Utc and then converted to the host's
            // local time. For example, midnight UTC comes back as 01:00 on a UTC+1 host.
            DateTime date = DateTime.SpecifyKind(DateTime.Parse(jtoken["$date"].ToString(), CultureInfo.CurrentCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal), DateTimeKind.Utc);
            return date.ToLocalTime();
          }
          catch (Exception ex)
          {
            // A parse failure is rethrown with the offending text in the message, and the original
            // error is kept as the inner exception.
            throw new Exception(String.Format("Cannot parse date {0}", jtoken["$date"].ToString()), ex);
          }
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
