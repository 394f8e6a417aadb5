/*
 * Builds a bank key set from raw E002 and X002 key bytes and their digest bytes.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Ebics.Factories
{
    public interface IEbicsBankKeysFactory : IJsonSerializable<IEbicsBankKeys>
    {
        IEbicsBankKeys Create(byte[] e002Key, byte[] x002Key, byte[] e002Digest, byte[] x002Digest);
    }
}
