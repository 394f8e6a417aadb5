/*
 * Lets Json.NET build a concrete command when the declared type is ICommand. ReadJson reads the
 * "Type" property, turns it into a CommandType, resolves the class of the same name and
 * deserializes the whole object into that class. Writing is switched off, so serialization falls
 * back to Json.NET's default handling.
 */
using System;
using System.Globalization;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Converts between a JSON string and a command.
    /// </summary>
    internal sealed class CommandConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Exact match only: the nested ToObject call asks for the concrete class, so it does
            // not re-enter this converter.
            return objectType == typeof(ICommand);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            var commandType = ((string)jObject["Type"]).ToEnum<CommandType>();
            // Example: a Type of "Logout" gives "<namespace of Command>.LogoutCommand". Without an
            // assembly name, Type.GetType searches only the calling assembly and mscorlib.
            var type = Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}.{1}Command", typeof(Command).Namespace, commandType.ToString()));

            // Uses the same serializer, so its settings and other converters also apply to the
            // concrete command.
            return jObject.ToObject(type, serializer);
        }

        public override bool CanWrite
        {
            get
            {
                // With false, Json.NET never calls WriteJson.
                return false;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
