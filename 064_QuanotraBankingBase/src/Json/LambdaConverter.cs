/*
 * Acts as a read-only Json.NET converter for exactly TElement. It loads each JSON object and hands
 * it to a deserialization delegate supplied by a subclass, such as the factory and interface
 * converters.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace Quanotra.Banking.Base.Json
{
    public class LambdaConverter<TElement>
        : JsonConverter
    {
        public LambdaConverter(Func<JObject, JsonSerializer, object> deserialize)
            : base()
        {
            Deserialize = deserialize;
        }

        /// <summary>
        /// Matches the exact type only, so derived types are not handled.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TElement);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                var item = JObject.Load(reader);
                return Deserialize(item, serializer);
            }
            catch (JsonReaderException ex)
            {
                // A JSON null makes JObject.Load throw. The converter recognizes it by the message
                // text: reference types other than string get null, while value types and string
                // rethrow.
                if (ex.Message.Contains("Current JsonReader item is not an object: Null") && !IsPrimitive(typeof(TElement)))
                {
                    return default(TElement);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returning false makes Json.NET write values itself, so WriteJson is never reached.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        private static bool IsPrimitive(Type type)
        {
            return type.IsPrimitive || type.IsValueType || (type == typeof(string));
        }

        private Func<JObject, JsonSerializer, object> Deserialize;
    }
}
