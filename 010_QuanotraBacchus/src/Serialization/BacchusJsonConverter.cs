/*
 * Newtonsoft JsonConverter that sends each supported type to the typed converter registered for
 * it. The shared Instance registers the seven Bacchus converters. CanConvert, ReadJson and
 * WriteJson all look up the registry by exact type.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Bacchus.Serialization
{
    public class BacchusJsonConverter
        : JsonConverter
    {
        public static readonly JsonConverter Instance;


        static BacchusJsonConverter()
        {
            // Built once in the static constructor, so every user of Instance shares the same
            // registry.
            Instance = new BacchusJsonConverter
            (
                new IConverter[]
                {
                    new AccountIdConverter(),
                    new AccountingDateRangeConverter(),
                    new CorrelationIdConverter(),
                    new EntryAmountConverter(),
                    new EntryDateConverter(),
                    new EntryIdConverter(),
                    new EntryIdIndexesConverter(),
                }
            );
        }


        public BacchusJsonConverter
        (
            IEnumerable<IConverter> converters
        )
        {
            // ToDictionary throws ArgumentException if two converters report the same Type.
            this.converters = converters.ToDictionary(x => x.Type, x => x);
        }


        public override bool CanConvert(Type objectType)
        {
            // The lookup matches the exact type only, so a derived type is not handled by its base
            // type's converter.
            return this.converters.ContainsKey(objectType);
        }

        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            // Assumes CanConvert has already accepted objectType; an unregistered type throws
            // KeyNotFoundException.
            return this.converters[objectType].ReadJson(reader, serializer);
        }

        public override void WriteJson(
            JsonWriter writer,
            object value,
            JsonSerializer serializer)
        {
            // A null value has no runtime type to look up, so it is handed back to the serializer.
            if (value is null)
            {
                serializer.Serialize(writer, null);
            }
            else
            {
                var type = value.GetType();

                this.converters[type].WriteJson(writer, value, serializer);
            }
        }


        private readonly Dictionary<Type, IConverter>   converters;
    }
}
