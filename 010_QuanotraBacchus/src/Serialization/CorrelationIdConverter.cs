/*
 * Writes a CorrelationId as its Value and reads it back by passing the token's string to the
 * CorrelationId constructor.
 */
using Newtonsoft.Json;

namespace Quanotra.Bacchus.Serialization
{
    public class CorrelationIdConverter
        : Converter<CorrelationId>
    {
        public override void WriteJson(
            JsonWriter writer,
            CorrelationId value,
            JsonSerializer serializer)
        {
            writer.WriteValue(value.Value);
        }

        public override CorrelationId ReadJson(
            JsonReader reader,
            JsonSerializer serializer)
        {
            return new CorrelationId((string)reader.Value);
        }
    }
}
