/*
 * Creates Party objects from a name, an address, an account and a financial institution. The base
 * Factory receives a FactoryElementConverter that pairs IFinancialInstitutionFactory with
 * IFinancialInstitution. It also receives interface converters pairing IAccount with Account and
 * IAddress with Address, one converter for each interface-typed member of a party.
 */
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Json;
using Newtonsoft.Json;

namespace Quanotra.Banking.Model.Implementation.Payment.Factories
{
  internal sealed class PartyFactory :
    Factory<IParty, Implementation.Payment.Party>,
    IPartyFactory
  {
    public PartyFactory()
      : base
      (
          new FactoryElementConverter<IFinancialInstitutionFactory, IFinancialInstitution>(),
          new InterfaceConverter<IAccount, Implementation.Payment.Account>(),
          new InterfaceConverter<IAddress, Implementation.Payment.Address>()
      )
    { }

    public IParty Create(string name, IAddress address, IAccount account, IFinancialInstitution financialInstitution)
    {
      return new Implementation.Payment.Party(name, address, account, financialInstitution);
    }
  }
}
