/*
 * Read-only Json.NET converter that rebuilds a DateRange from an object whose First and Last
 * members each carry Day, Month and Year numbers. With CanWrite false, Json.NET writes DateRange
 * through its default contract, which produces exactly those nested First and Last objects.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Mandate.Model.Date
{
    public class JsonConvertDateRange : JsonConverter
    {
        public override bool CanConvert(System.Type objectType) => objectType == typeof(DateRange);

        public override object ReadJson(
            JsonReader reader,
            System.Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            //	Lit directement le DateRange à partir des 2 Dates (First et Last) du
            //	fichier JSON.

            var jo = JObject.Load(reader);

            // A missing First, Last or number field makes the indexer yield null, and the access
            // or int cast then throws, so both dates must be complete in the JSON.
            var first    = jo["First"];
            var firstDay = (int)first["Day"];
            var firstMon = (int)first["Month"];
            var firstYea = (int)first["Year"];

            var last    = jo["Last"];
            var lastDay = (int)last["Day"];
            var lastMon = (int)last["Month"];
            var lastYea = (int)last["Year"];


            var f = new Date(firstYea, firstMon, firstDay);
            var l = new Date(lastYea,  lastMon,  lastDay);

            return new DateRange(f, l);
        }

        /// <summary>
        /// Because this is false, Json.NET never calls WriteJson below.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(
            JsonWriter      writer,
            object          value,
            JsonSerializer  serializer) => throw new System.NotSupportedException();
    }
}
