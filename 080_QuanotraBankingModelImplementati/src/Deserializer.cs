/*
 * Turns JSON text into objects with one set of Json.NET settings built once per instance: caller
 * converters plus five defaults, invariant culture, and no automatic date parsing. Both
 * Deserialize overloads share these settings, so every call on an instance behaves the same way.
 */
using System.Globalization;
using System.Linq;
using Quanotra.Banking.Model.Implementation.DbConverters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Quanotra.Banking.Model.Implementation {
    internal class Deserializer : IDeserializer
    {
        private readonly JsonSerializerSettings DeserializationSettings;

        public Deserializer(params JsonConverter[] converters) {
            var defaultConverters = new JsonConverter[] {
                new StringEnumConverter(),
                new DecimalConverter(),
                new GuidConverter(),
                new DateConverter(),
                new ByteArrayConverter()
            };
            // Caller converters come first, and Json.NET uses the first converter whose CanConvert
            // accepts a type, so a caller converter overrides a default one for the same type.
            var r = converters.Concat(defaultConverters).ToArray();
            this.DeserializationSettings = new JsonSerializerSettings {
                Converters = r,
                Culture = CultureInfo.InvariantCulture,
                DateParseHandling = DateParseHandling.None
            };
        }

        public object Deserialize(string json) {
            return JsonConvert.DeserializeObject(json, this.DeserializationSettings);
        }

        public T Deserialize<T>(string json) {
            return JsonConvert.DeserializeObject<T>(json, this.DeserializationSettings);
        }
    }
}
