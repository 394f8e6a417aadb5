/*
 * Lets each typed converter be written against T while the registry stores it as a non-generic
 * IConverter. The explicit interface methods cast or box values, and Type reports T for use as the
 * registry key.
 */
using Newtonsoft.Json;

using System;

namespace Quanotra.Bacchus.Serialization
{
    public abstract class Converter<T>
        : IConverter
    {
        public abstract void WriteJson(
            JsonWriter writer,
            T value,
            JsonSerializer serializer);

        public abstract T ReadJson(
            JsonReader reader,
            JsonSerializer serializer);


        public Type Type
        {
            get
            {
                return typeof (T);
            }
        }

        void IConverter.WriteJson(
            JsonWriter writer,
            object value,
            JsonSerializer serializer)
        {
            // An object of any type other than T throws InvalidCastException at this cast.
            this.WriteJson(writer, (T)value, serializer);
        }

        object IConverter.ReadJson(
            JsonReader reader,
            JsonSerializer serializer)
        {
            return this.ReadJson(reader, serializer);
        }
    }
}
