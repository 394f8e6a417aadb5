/*
 * Builds a new Deserializer on each Create call, passing the caller's converters through
 * unchanged.
 */
using Newtonsoft.Json;

namespace Quanotra.Banking.Model.Implementation {
    internal class DeserializerFactory : IDeserializerFactory {
        public IDeserializer Create(params JsonConverter[] converters) {
            return new Deserializer(converters);
        }
    }
}
