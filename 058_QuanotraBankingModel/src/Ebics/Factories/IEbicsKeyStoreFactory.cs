/*
 * Wraps a raw key store byte array, with JSON conversion.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Ebics.Factories
{
    public interface IEbicsKeyStoreFactory : IJsonSerializable<IEbicsKeyStore>
    {
        IEbicsKeyStore Create(byte[] store);
    }
}
