/*
 * Builds IAccount values, filling either the IBAN or the account number and passing null for the
 * other.
 */
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;

namespace Quanotra.Banking.Model.Implementation.Payment.Factories
{
    internal sealed class AccountFactory : Factory<IAccount, Account>, IAccountFactory
    {
        public IAccount CreateFromIban(string iban)
        {
            return new Account(iban, null);
        }

        public IAccount CreateFromNumber(string number)
        {
            return new Account(null, number);
        }
    }
}
