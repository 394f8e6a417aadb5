/*
 * Builds IPassword values from a hash and salt bytes; also IJsonSerializable<IPassword>.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Security.Factories
{
    public interface IPasswordFactory : IJsonSerializable<IPassword>
    {
        IPassword Create(string hash, byte[] salt);
    }
}
