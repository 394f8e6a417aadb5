/*
 * Builds a party from a name, address, account and financial institution, with JSON conversion.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Payment.Factories
{
    public interface IPartyFactory : IJsonSerializable<IParty>
    {
        IParty Create(string name, IAddress address, IAccount account, IFinancialInstitution financialInstitution);
    }
}
