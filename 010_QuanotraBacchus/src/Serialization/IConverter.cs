/*
 * Non-generic contract kept by the BacchusJsonConverter registry, which is keyed by Type and
 * dispatches reads and writes as plain objects.
 */
using Newtonsoft.Json;
using System;

namespace Quanotra.Bacchus.Serialization
{
    public interface IConverter
    {
        Type Type { get; }

        void WriteJson(
            JsonWriter writer,
            object value,
            JsonSerializer serializer);

        object ReadJson(
            JsonReader reader,
            JsonSerializer serializer);
    }
}
