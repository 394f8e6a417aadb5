/*
 * Writes an AccountId as its Value and reads it back by passing the token's string to the
 * AccountId constructor.
 */
using Newtonsoft.Json;

namespace Quanotra.Bacchus.Serialization
{
    public class AccountIdConverter
        : Converter<AccountId>
    {
        public override void WriteJson(
            JsonWriter writer,
            AccountId value,
            JsonSerializer serializer)
        {
            writer.WriteValue(value.Value);
        }

        public override AccountId ReadJson(
            JsonReader reader,
            JsonSerializer serializer)
        {
            return new AccountId((string)reader.Value);
        }
    }
}
