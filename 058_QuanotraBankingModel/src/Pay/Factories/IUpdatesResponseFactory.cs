using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Pay.Factories
{
    /// <summary>
    /// Reads IUpdatesResponse answers of the pay server from JSON and writes them back.
    /// </summary>
    public interface IUpdatesResponseFactory : IJsonSerializable<IUpdatesResponse>
    {
    }
}
