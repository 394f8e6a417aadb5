/*
 * Immutable payment account reference holding an IBAN and an account number, both stored as the
 * constructor receives them.
 */
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Model.Implementation.Payment
{
    internal sealed class Account : IAccount
    {
        public Account(string iban, string number)
        {
            this.Iban = iban;
            this.Number = number;
        }

        public string Iban { get; }
        public string Number { get; }
    }
}
