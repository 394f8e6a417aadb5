/*
 * Wrapper that accepts only IBAN and bank accounts through implicit conversions; unlike
 * DomesticAccount it has no conversion from PostalAccount.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    public sealed class InternationalAccount : WrappedAccount
    {
        /// <summary>
        /// Private, so only those two conversions create instances.
        /// </summary>
        private InternationalAccount(Account account)
            : base(account)
        {
        }

        public static implicit operator InternationalAccount(IbanAccount ibanAccount)
        {
            return new InternationalAccount(ibanAccount);
        }

        public static implicit operator InternationalAccount(BankAccount bankAccount)
        {
            return new InternationalAccount(bankAccount);
        }
    }
}
