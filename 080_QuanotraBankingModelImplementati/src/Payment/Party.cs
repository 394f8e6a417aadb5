/*
 * Immutable party to a payment that combines a name, an address, an account and a financial
 * institution, each stored exactly as given with no null checks.
 */
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Model.Implementation.Payment
{
    internal sealed class Party : IParty
    {
        public Party(string name, IAddress address, IAccount account, IFinancialInstitution financialInstitution)
        {
            this.Name = name;
            this.Address = address;
            this.Account = account;
            this.FinancialInstitution = financialInstitution;
        }

        public string Name { get; }
        public IAddress Address { get; }
        public IAccount Account { get; }
        public IFinancialInstitution FinancialInstitution { get; }
    }
}
