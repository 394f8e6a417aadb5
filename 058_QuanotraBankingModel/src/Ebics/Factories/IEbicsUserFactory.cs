/*
 * Builds an EBICS user from identification, email, organization and country strings plus a library
 * IUser.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Banking.Model.Ebics.Factories
{
    public interface IEbicsUserFactory : IJsonSerializable<IEbicsUser>
    {
        IEbicsUser Create(string identification, string email, string organization, string country, IUser user);
    }
}
