/*
 * Wrapper that accepts only IBAN, postal and bank accounts in a domestic context, each brought in
 * by an implicit conversion.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    public sealed class DomesticAccount : WrappedAccount
    {
        /// <summary>
        /// Private, so the three implicit conversions below are the only way to create an instance.
        /// </summary>
        private DomesticAccount(Account account)
            : base(account)
        {
        }

        public static implicit operator DomesticAccount(IbanAccount ibanAccount)
        {
            return new DomesticAccount(ibanAccount);
        }

        public static implicit operator DomesticAccount(PostalAccount postalAccount)
        {
            return new DomesticAccount(postalAccount);
        }

        public static implicit operator DomesticAccount(BankAccount bankAccount)
        {
            return new DomesticAccount(bankAccount);
        }
    }
}
