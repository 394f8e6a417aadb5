/*
 * Round-trips an EntryDate through text: ToString when writing and EntryDate.Parse on the token's
 * string when reading.
 */
using Newtonsoft.Json;

namespace Quanotra.Bacchus.Serialization
{
    public class EntryDateConverter
        : Converter<EntryDate>
    {
        public override void WriteJson(
            JsonWriter writer,
            EntryDate value,
            JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        public override EntryDate ReadJson(
            JsonReader reader,
            JsonSerializer serializer)
        {
            return EntryDate.Parse((string)reader.Value);
        }
    }
}
