/*
 * Builds ILoginCredentials from three strings and also inherits IJsonSerializable for
 * ILoginCredentials.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Transmission.Login
{
    public interface ILoginCredentialsFactory : IJsonSerializable<ILoginCredentials>
    {
        ILoginCredentials CreateEFinanceCredentials(string eFinanceNumber, string userId, string password);
    }
}
