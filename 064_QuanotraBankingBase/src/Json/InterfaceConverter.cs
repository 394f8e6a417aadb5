/*
 * Reads JSON typed as the interface TInterface into the concrete TElement, using the same
 * serializer and its settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Banking.Base.Json
{
    public sealed class InterfaceConverter<TInterface, TElement>
        : LambdaConverter<TInterface>    
    {
        public InterfaceConverter()
            : base((jo, serializer) => jo.ToObject<TElement>(serializer))
        { }
    }
}
