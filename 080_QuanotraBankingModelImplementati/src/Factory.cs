/*
 * Converts between JSON and a concrete type T that is handed out as interface I, with separate
 * settings for each direction. Reading puts caller converters ahead of five defaults. Writing uses
 * only string enums and drops null members. A failed read is logged before the exception
 * propagates.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Model.Implementation.DbConverters;
using Quanotra.Banking.Storage.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;
using System.Linq;

namespace Quanotra.Banking.Model.Implementation {
    internal class Factory<I, T> where T : I
    {
        private readonly JsonSerializerSettings SerializationSettings;
        private readonly JsonSerializerSettings DeserializationSettings;

        public Factory(params JsonConverter[] converters) {
            var defaultConverters = new JsonConverter[] {
                new StringEnumConverter(),
                new DecimalConverter(),
                new GuidConverter(),
                new DateConverter(),
                new ByteArrayConverter()
            };
            var r = converters.Concat(defaultConverters).ToArray();
            this.SerializationSettings = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                Converters = new JsonConverter[] {
                    new StringEnumConverter()
                },
                Culture = CultureInfo.InvariantCulture,
                DateParseHandling = DateParseHandling.None
            };
            // Unlike the write settings and Deserializer, these settings leave DateParseHandling
            // at the Json.NET default, so date-like strings may be parsed as DateTime before the
            // converters see them.
            this.DeserializationSettings = new JsonSerializerSettings {
                Converters = r,
                Culture = CultureInfo.InvariantCulture
            };
        }

        public I CreateFromJson(string json) {
            try {
                return JsonConvert.DeserializeObject<T>(json, this.DeserializationSettings);
            } catch (Exception e) {
                // The logger is resolved only when a read fails, and the bare throw rethrows with
                // the original stack trace.
                InterfaceProvider.Provide<ILogger>().WriteCrash(e, "Could not deserialize entity {0}", new object[] { json });
                throw;
            }
        }

        public string ExportToJson(I json) {
            return JsonConvert.SerializeObject(json, this.SerializationSettings);
        }
    }
}
