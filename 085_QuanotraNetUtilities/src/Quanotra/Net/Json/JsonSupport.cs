/*
 * Builds the System.Text.Json settings used by these clients. An instance holds separate
 * serializer and deserializer options that share converter instances. The serializer omits null
 * properties, while the deserializer also accepts numbers written as strings and ends with a
 * generic fallback converter. The static helpers apply similar settings to options the caller
 * supplies. Instance is the shared default that AbstractClient uses to serialize request bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Quanotra.Net.Json
{
    public sealed class JsonSupport : IJsonSupport
    {
        public JsonSupport() : this(Array.Empty<JsonConverter>())
        { }

        public JsonSupport(params JsonConverter[] converters)
        {
            ArgumentNullException.ThrowIfNull(converters);

            this.SerializerOptions = new JsonSerializerOptions
            {
                DictionaryKeyPolicy = JsonNamingPolicy.CamelCase,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                PropertyNameCaseInsensitive = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                WriteIndented = false,
            };

            this.DeserializerOptions = new JsonSerializerOptions
            {
                DictionaryKeyPolicy = JsonNamingPolicy.CamelCase,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                PropertyNameCaseInsensitive = true,
                NumberHandling = JsonNumberHandling.AllowReadingFromString,
                WriteIndented = false,
            };

            // Caller converters go ahead of the standard ones. System.Text.Json uses the first
            // converter in the list that can handle a type, so a caller's enum or DateOnly
            // converter takes precedence. The same instances are added to both option sets.
            foreach (var converter in converters.Concat(JsonSupport.GetStandardConverters()))
            {
                this.SerializerOptions.Converters.Add(converter);
                this.DeserializerOptions.Converters.Add(converter);
            }

            // The Generic Converter has to be at the end of the chain as a fallback solution
            // but has to be the last one.

            this.DeserializerOptions.Converters.Add(
                new JsonGenericConverter(JsonGenericConverterNullability.NoNullableAnnotation)
            );
        }

        /// <summary>
        /// Yields new converter instances on each enumeration, so each options object gets its own.
        /// </summary>
        public static IEnumerable<JsonConverter> GetStandardConverters()
        {
            yield return new JsonStringEnumConverter(JsonNamingPolicy.CamelCase);
            yield return new JsonDateOnlyConverter();
        }

        public static JsonSerializerOptions GetDefaultSerializerOptions(bool indented = false)
        {
            // Starts from new options, so there is no generic fallback converter; indentation is
            // the only setting that can differ from the standard ones.
            var options = ConfigureStandardSerialization(new JsonSerializerOptions());
            options.WriteIndented = indented;
            return options;
        }

        /// <summary>
        /// Mutates and returns the given options, which must not have been used yet because
        /// System.Text.Json rejects changes after first use. Converters are appended, so calling
        /// this twice on one object adds duplicates. Unlike ConfigureStandardSerialization, it adds
        /// the generic fallback converter and leaves number handling unchanged.
        /// </summary>
        public static JsonSerializerOptions ConfigureSerialization(JsonSerializerOptions options)
        {
            ArgumentNullException.ThrowIfNull(options);

            options.DictionaryKeyPolicy = JsonNamingPolicy.CamelCase;
            options.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
            options.PropertyNameCaseInsensitive = true;
            options.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
            options.WriteIndented = false;
            options.AllowTrailingCommas = false;

            foreach (var converter in JsonSupport.GetStandardConverters())
            {
                options.Converters.Add(converter);
            }

            // The Generic Converter has to be at the end of the chain as a fallback solution
            // but has to be the last one.

            options.Converters.Add(
                new JsonGenericConverter(JsonGenericConverterNullability.NoNullableAnnotation)
            );

            return options;
        }

        public static JsonSerializerOptions ConfigureStandardSerialization(JsonSerializerOptions options)
        {
            ArgumentNullException.ThrowIfNull(options);

            options.DictionaryKeyPolicy = JsonNamingPolicy.CamelCase;
            options.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
            options.PropertyNameCaseInsensitive = true;
            options.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
            options.WriteIndented = false;
            options.AllowTrailingCommas = false;
            options.NumberHandling = JsonNumberHandling.AllowReadingFromString;

            foreach (var converter in JsonSupport.GetStandardConverters())
            {
                options.Converters.Add(converter);
            }

            return options;
        }

        public JsonSerializerOptions SerializerOptions { get; }

        public JsonSerializerOptions DeserializerOptions { get; }

        /// <summary>
        /// Shared default with no extra converters; AbstractClient.SendJson serializes request
        /// bodies with its SerializerOptions.
        /// </summary>
        public static readonly JsonSupport Instance = new();
    }
}
