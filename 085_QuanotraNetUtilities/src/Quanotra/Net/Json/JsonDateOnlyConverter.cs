/*
 * Converts DateOnly to and from JSON strings in one invariant-culture format, "yyyy-MM-dd" unless
 * another is given, via delegates handed to the base converter.
 */
using System.Globalization;
using System.Text.Json.Serialization;

namespace Quanotra.Net.Json
{
    public sealed class JsonDateOnlyConverter : JsonSimpleTypeConverter<DateOnly>
    {
        public JsonDateOnlyConverter(string? format = null) :
            base(v => Parse(v, format ?? "yyyy-MM-dd"), v => ToString(v, format ?? "yyyy-MM-dd"))
        {
        }

        private static DateOnly Parse(string value, string format)
        {
            return string.IsNullOrEmpty(value) ? DateOnly.MinValue : DateOnly.ParseExact(value, format, CultureInfo.InvariantCulture);
        }

        private static string ToString(DateOnly value, string format)
        {
            // DayNumber 0 is DateOnly.MinValue, which is also what empty input parses to, so
            // MinValue and "" round-trip.
            return value.DayNumber == 0 ? "" : value.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
