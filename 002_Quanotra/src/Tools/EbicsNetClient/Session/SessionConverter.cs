/*
 * Lets Newtonsoft.Json read a value declared exactly as ISession by choosing the concrete session
 * class from its Type field. EntitiesFactory registers it alongside StringEnumConverter, which
 * writes that field as the enum name.
 */
using Quanotra.Tools.EbicsNetClient.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;

namespace Quanotra.Tools.EbicsNetClient.Session {
    internal sealed class SessionConverter : JsonConverter {
        public override bool CanConvert(Type objectType) {
            return objectType == typeof(ISession);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            var t = JObject.Load(reader);

            // The name is matched ignoring case, so "Java" and "java" both parse. A missing Type
            // field makes the cast yield null, and Enum.Parse then throws.
            var type = (SessionTypes)Enum.Parse(typeof(SessionTypes), (string)t["Type"], true);

            switch (type) {
                case SessionTypes.Java:
                    // Reuses the same serializer, so its registered converters also apply to the
                    // session's members.
                    return t.ToObject<JavaSession>(serializer);
                default:
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Session type {0} not supported", type));
            }
        }

        /// <summary>
        /// Because this is false, WriteJson is never called and sessions are written by the default
        /// serializer.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer) {
            throw new NotImplementedException();
        }
    }
}
