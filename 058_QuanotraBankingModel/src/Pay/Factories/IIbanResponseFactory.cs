using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Pay.Factories
{
    /// <summary>
    /// Reads IIbanResponse answers of the pay server from JSON and writes them back.
    /// </summary>
    public interface IIbanResponseFactory : IJsonSerializable<IIbanResponse>
    {
    }
}
