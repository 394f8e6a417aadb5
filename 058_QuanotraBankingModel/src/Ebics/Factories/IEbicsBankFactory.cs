/*
 * Wraps an EBICS library IBank into an IEbicsBank, with JSON conversion.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Banking.Model.Ebics.Factories
{
    public interface IEbicsBankFactory : IJsonSerializable<IEbicsBank>
    {
        IEbicsBank Create(IBank bank);
    }
}
