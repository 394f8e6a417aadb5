/*
 * Builds and holds the System.Text.Json option sets used to read and write JSON, with camel-case
 * names, case-insensitive property matching, null values skipped and compact output. An instance
 * keeps separate serializer and deserializer options that share the same caller-supplied
 * converters, and only the deserializer options also carry JsonGenericConverter. The static
 * helpers configure options that callers create themselves, and the static instance offers
 * ready-made options with no extra converters.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Quanotra.Net.Json
{
    /// <summary>
    /// The <c>JsonSupport</c> class provides the JSON serializer and deserializer
    /// options shared by the application.
    /// </summary>
    public sealed class JsonSupport : IJsonSupport
    {
        /// <summary>
        /// Passes an empty array, so only the converters added at the end of the other constructor
        /// apply.
        /// </summary>
        public JsonSupport()
            : this (Array.Empty<JsonConverter> ())
        {
        }

        /// <summary>
        /// Each supplied converter instance is added to both option sets ahead of the built-in
        /// ones, so it wins for any type it handles, since the serializer uses the first converter
        /// in the list that can convert a type.
        /// </summary>
        public JsonSupport(params JsonConverter[] converters)
        {
            if (converters == null)
            {
                throw new ArgumentNullException (nameof (converters));
            }

            this.SerializerOptions = new JsonSerializerOptions()
            {
                DictionaryKeyPolicy            = JsonNamingPolicy.CamelCase,
                PropertyNamingPolicy           = JsonNamingPolicy.CamelCase,
                PropertyNameCaseInsensitive    = true,
                IgnoreNullValues               = true,
                WriteIndented                  = false   // the fastest JSON
            };

            this.DeserializerOptions = new JsonSerializerOptions()
            {
                DictionaryKeyPolicy         = JsonNamingPolicy.CamelCase,
                PropertyNamingPolicy        = JsonNamingPolicy.CamelCase,
                PropertyNameCaseInsensitive = true,
                IgnoreNullValues            = true,
                WriteIndented               = false   // the fastest JSON
            };

            foreach (var converter in converters)
            {
                this.SerializerOptions.Converters.Add (converter);
                this.DeserializerOptions.Converters.Add (converter);
            }

            // The parameterless string enum converter writes enum names as declared and still
            // accepts integer values on read.
            this.SerializerOptions.Converters.Add (new JsonStringEnumConverter ());
            this.DeserializerOptions.Converters.Add (new JsonStringEnumConverter ());
            this.DeserializerOptions.Converters.Add (new JsonGenericConverter ());
        }


        public JsonSerializerOptions SerializerOptions   { get; }
        public JsonSerializerOptions DeserializerOptions { get; }

        /// <summary>
        /// Applies the standard configuration and then overrides WriteIndented, which that
        /// configuration sets to false.
        /// </summary>
        public static JsonSerializerOptions GetDefaultSerializerOptions(bool indented = false)
        {
            var options = new JsonSerializerOptions ();
            ConfigureStandardSerialization (options);
            options.WriteIndented = indented;
            return options;
        }

        /// <summary>
        /// Each call appends converters to the existing list, so calling it twice on the same
        /// options adds them twice.
        /// </summary>
        public static void ConfigureSerialization(JsonSerializerOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException (nameof (options));
            }

            options.DictionaryKeyPolicy         = JsonNamingPolicy.CamelCase;
            options.PropertyNamingPolicy        = JsonNamingPolicy.CamelCase;
            options.PropertyNameCaseInsensitive = true;
            options.IgnoreNullValues            = true;
            options.WriteIndented               = false;
            options.AllowTrailingCommas         = false;
            options.Converters.Add (new JsonStringEnumConverter ());
            options.Converters.Add (new JsonGenericConverter ());
        }

        public static void ConfigureStandardSerialization(JsonSerializerOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException (nameof (options));
            }

            options.DictionaryKeyPolicy         = JsonNamingPolicy.CamelCase;
            options.PropertyNamingPolicy        = JsonNamingPolicy.CamelCase;
            options.PropertyNameCaseInsensitive = true;
            options.IgnoreNullValues            = true;
            options.WriteIndented               = false;
            options.AllowTrailingCommas         = false;
            // Enum names are written in camel case, and integer values are rejected when reading
            // because allowIntegerValues is false.
            options.Converters.Add (new JsonStringEnumConverter (JsonNamingPolicy.CamelCase, false));
        }

        public static readonly JsonSupport Instance = new JsonSupport ();
    }
}
