/*
 * Serializes request bodies for HttpClientSender as indented JSON. It leaves out null properties,
 * writes enums as their names and keeps properties that hold default values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Quanotra.Banking.Base.Implementation.Network
{
    internal class HttpClientJsonSerializer
    {
        private readonly JsonSerializerSettings SerializationSettings;
        public HttpClientJsonSerializer()
        {
            // MissingMemberHandling only affects deserialization, which this class never performs.
            SerializationSettings = new JsonSerializerSettings
            {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Include,
                Formatting = Formatting.Indented,
            };
            SerializationSettings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
        }

        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, SerializationSettings);
        }
    }
}
