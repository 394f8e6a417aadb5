/*
 * Writes EntryIdIndexes as a bare number when it holds one index and as a JSON array otherwise.
 * Reading accepts either token shape and rebuilds the matching form.
 */
using Newtonsoft.Json;

using System;
using System.Linq;

namespace Quanotra.Bacchus.Serialization
{
    public sealed class EntryIdIndexesConverter
        : Converter<EntryIdIndexes>
    {
        public override void WriteJson(
            JsonWriter writer,
            EntryIdIndexes value,
            JsonSerializer serializer)
        {
            // Count is at least 1, so this choice matches the guards in GetSingleValue and
            // GetValues and neither of them throws.
            if (value.Count == 1)
            {
                writer.WriteValue(value.GetSingleValue());
            }
            else
            {
                serializer.Serialize(writer, value.GetValues());
            }
        }

        public override EntryIdIndexes ReadJson(
            JsonReader reader,
            JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartArray:
                    {
                        // Reads the array as long and narrows each element to uint; an empty array
                        // makes the constructor throw NotSupportedException.
                        var array  = serializer.Deserialize<long[]>(reader);
                        var values = array.Select(x => (uint) x);

                        return new EntryIdIndexes(values);
                    }

                case JsonToken.Integer:
                    {
                        // The reader boxes JSON integers as long, so the value is unboxed as long
                        // before the cast to uint.
                        var value  =  (uint) (long) reader.Value;

                        return new EntryIdIndexes(value);
                    }
            }

            // Any token other than an array or an integer, including null, ends here.
            throw new NotImplementedException();
        }
    }
}
