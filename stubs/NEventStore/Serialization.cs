// Stand-in for NEventStore.Serialization (ISerialize, JsonSerializer): commit payloads as JSON through Newtonsoft.Json.
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace NEventStore.Serialization
{
    public interface ISerialize
    {
        void Serialize<T>(Stream output, T graph);
        T Deserialize<T>(Stream input);
    }

    public class JsonSerializer : ISerialize
    {
        /// <summary>
        /// Writes no type names, so Body reads back as JSON tokens; NEventStore's serializer
        /// records types.
        /// </summary>
        private readonly Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();

        public void Serialize<T>(Stream output, T graph)
        {
            using var writer = new StreamWriter(output, new UTF8Encoding(false), 1024, leaveOpen: true);
            this.serializer.Serialize(writer, graph);
        }

        public T Deserialize<T>(Stream input)
        {
            using var reader = new StreamReader(input, Encoding.UTF8, false, 1024, leaveOpen: true);
            using var jsonReader = new JsonTextReader(reader);
            return this.serializer.Deserialize<T>(jsonReader);
        }
    }
}
