/*
 * Serialises IUserCredentialPolicy implementations polymorphically by adding a TypeId property
 * next to the object's own properties. Writing asks RuntimeTypeResolver for the id of the runtime
 * type and adds it to a JObject built from the value. Reading loads the whole object, resolves
 * that id back to a type and deserialises the JObject as that concrete type. Round trips therefore
 * depend on the resolver mapping ids and types consistently in both directions.
 */
using Quanotra.Auth.Policies;
using Quanotra.Net.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace Quanotra.Auth.JsonConverters
{
    public class UserCredentialPolicyConverter : JsonConverter
    {
        public override bool CanWrite => true;

        public override bool CanRead => true;

        public override bool CanConvert(Type objectType)
        {
            return typeof(IUserCredentialPolicy).IsAssignableFrom(objectType);
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            if(reader is null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            if(reader.TokenType == JsonToken.Null)
            {
                return null!;
            }

            var item = JObject.Load(reader);
            // The cast gives null when the property is absent, which is reported as a
            // JsonException below; a non-string TypeId token fails the cast instead.
            var typeId = (string?)item["TypeId"];

            if(typeId is null)
            {
                throw new JsonException("TypeId is missing from IUserCredentialPolicy");
            }

            var type = RuntimeTypeResolver.Instance.ResolveType(typeId);

            // ToObject uses a default serializer, so deserialising as the concrete type does not
            // re-enter this converter.
            return (IUserCredentialPolicy)item.ToObject(type);
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            if(writer is null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            if(value is null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // The id comes from the value's runtime type, not from the declared objectType, so
            // subclasses keep their own id.
            var typeId = RuntimeTypeResolver.Instance.ResolveId(value.GetType());
            var item = JObject.FromObject((IUserCredentialPolicy)value);
            // This is assigned after FromObject, so it overwrites any TypeId property that the
            // concrete type serialises itself.
            item["TypeId"] = typeId;

            item.WriteTo(writer);
        }
    }
}
