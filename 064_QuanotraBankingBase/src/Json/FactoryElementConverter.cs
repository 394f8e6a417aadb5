/*
 * Reads TElement by resolving TFactory from InterfaceProvider and passing the object's JSON text
 * to its CreateFromJson. TFactory must implement IJsonSerializable<TElement>.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Banking.Base.Json
{
    public sealed class FactoryElementConverter<TFactory, TElement>
        : LambdaConverter<TElement>    
    {
        public FactoryElementConverter()
            : base((jo, serializer) => ((IJsonSerializable<TElement>)InterfaceProvider.Provide<TFactory>()).CreateFromJson(jo.ToString()))
        { }
    }
}
