using Newtonsoft.Json;

namespace Quanotra.Banking.Model
{
    /// <summary>
    /// Interface for reducers deserializing classes.
    /// </summary>
    public interface IDeserializer
    {
        /// <summary>
        /// Injector. Deserialize a json to a class with an untyped output.
        /// </summary>
        /// <param name="json">The json string to deserialize</param>
        /// <returns>An object of the type found in it. Throws an exception if the type was not found</returns>
        object Deserialize(string json);

        /// <summary>
        /// Injector. Deserialize a json to a class with a typed output.
        /// </summary>
        /// <typeparam name="T">The type of the output class to be deserialized</typeparam>
        /// <param name="json">The json string to be deserialized</param>
        /// <returns> An object of type T. Throws an exception if the json cannot be deserialized to type T</returns>
        T Deserialize<T>(string json);
    }

}
