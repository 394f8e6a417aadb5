/*
 * Round-trips an EntryAmount through text: ToString when writing and EntryAmount.Parse on the
 * token's string when reading.
 */
using Newtonsoft.Json;

namespace Quanotra.Bacchus.Serialization
{
    public class EntryAmountConverter
        : Converter<EntryAmount>
    {
        public override void WriteJson(
            JsonWriter writer,
            EntryAmount value,
            JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        public override EntryAmount ReadJson(
            JsonReader reader,
            JsonSerializer serializer)
        {
            return EntryAmount.Parse((string)reader.Value);
        }
    }
}
