/*
 * Lets RestSharp serialize request bodies as indented JSON with the same settings
 * HttpClientJsonSerializer uses, so both senders produce the same body text for a given object.
 * RestSharpSender installs it on each request and also calls it directly before encrypting a body.
 */
using System.IO;
using Newtonsoft.Json;
using RestSharp.Serializers;

namespace Quanotra.Banking.Base.Implementation.Network
{
    internal class RestSharpJsonSerializer : ISerializer
    {
        private readonly JsonSerializer _serializer;

        public RestSharpJsonSerializer()
        {
            // RestSharp reads ContentType to label the bodies this serializer produces.
            ContentType = "application/json";
            _serializer = new JsonSerializer
            {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Include,
                Converters = { new Newtonsoft.Json.Converters.StringEnumConverter() }
            };
        }

        public virtual string Serialize(object obj)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    // Indentation and the double-quote character are set on the writer, because
                    // the serializer's settings here do not control them.
                    jsonTextWriter.Formatting = Formatting.Indented;
                    jsonTextWriter.QuoteChar = '"';

                    _serializer.Serialize(jsonTextWriter, obj);

                    var result = stringWriter.ToString();
                    return result;
                }
            }
        }

        // Used for serialization
        public string ContentType { get; set; }
    }
}
