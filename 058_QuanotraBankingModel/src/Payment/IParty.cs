/*
 * A party made of a name, an address, an account and a financial institution.
 */
namespace Quanotra.Banking.Model.Payment
{
    public interface IParty
    {
        string Name { get; }

        IAddress Address { get; }

        IAccount Account { get; }

        IFinancialInstitution FinancialInstitution { get; }
    }
}
