/*
 * Converts an OptimisticLockVersion to and from JSON with Newtonsoft.Json. It is written as its
 * bare long number and can be read back from a string, a null or a numeric token.
 */
using Newtonsoft.Json;
using System;

namespace Quanotra.Auth.JsonConverters
{
    public class OptimisticLockVersionConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            if (writer is null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            if (value is null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var lockVersion = (OptimisticLockVersion)value;

            writer.WriteValue(lockVersion.Value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            if (reader is null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            // String tokens go through OptimisticLockVersion.Parse, so an empty string yields
            // Empty and non-numeric text throws FormatException.
            if (reader.TokenType == JsonToken.String)
            {
                return OptimisticLockVersion.Parse((string)reader.Value!);
            }

            // The struct cannot be null, so JSON null maps to Empty, whose value is 0.
            if (reader.TokenType == JsonToken.Null)
            {
                return OptimisticLockVersion.Empty;
            }

            // Newtonsoft reports integer tokens as boxed longs, so 5 becomes version 5. Other
            // token types, such as a float, fail this unboxing cast with InvalidCastException.
            return new OptimisticLockVersion((long)reader.Value!);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(OptimisticLockVersion);
        }
    }
}
