/*
 * Round-trips an AccountingDateRange through its text form: ToString when writing and
 * AccountingDateRange.Parse on the token's string when reading.
 */
using Newtonsoft.Json;

namespace Quanotra.Bacchus.Serialization
{
    public class AccountingDateRangeConverter
        : Converter<AccountingDateRange>
    {
        public override void WriteJson(
            JsonWriter writer,
            AccountingDateRange value,
            JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        public override AccountingDateRange ReadJson(
            JsonReader reader,
            JsonSerializer serializer)
        {
            return AccountingDateRange.Parse((string)reader.Value);
        }
    }
}
