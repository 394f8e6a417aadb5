/*
 * Writes an EntryId as its Value and reads it from a string token. A JSON null is turned into a
 * newly generated id.
 */
using Newtonsoft.Json;

using System;
using System.Runtime.CompilerServices;

namespace Quanotra.Bacchus.Serialization
{
    public sealed class EntryIdConverter
        : Converter<EntryId>
    {
        public override void WriteJson(
            JsonWriter writer,
            EntryId value,
            JsonSerializer serializer)
        {
            writer.WriteValue(value.Value);
        }

        public override EntryId ReadJson(
            JsonReader reader,
            JsonSerializer serializer)
        {
            // A null token produces a fresh id from EntryId.NewId instead of a null result.
            if (reader.TokenType == JsonToken.Null)
            {
                return EntryId.NewId();
            }
            else
            {
                return new EntryId((string) reader.Value);
            }
        }
    }
}
