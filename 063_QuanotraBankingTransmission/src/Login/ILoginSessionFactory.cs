/*
 * Reads an ILoginSession from JSON and writes one back as JSON.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Transmission.Login
{
    public interface ILoginSessionFactory : IJsonSerializable<ILoginSession>
    {
    }
}
