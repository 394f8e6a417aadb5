using Newtonsoft.Json;

namespace Quanotra.Banking.Model
{
    /// <summary>
    /// A factory interface for creating deserializers.
    /// </summary>
    public interface IDeserializerFactory
    {

        /// <summary>
        /// Creates a deserializer object specialized to deserialize banking types from a series of custom and builtin converters.
        /// </summary>
        /// <param name="converters">A params array of all the custom converters to be used by the deserializer.</param>
        /// <returns>A deserializer object specialized to deserialize banking types.</returns>
        IDeserializer Create(params JsonConverter[] converters);
    }
}
