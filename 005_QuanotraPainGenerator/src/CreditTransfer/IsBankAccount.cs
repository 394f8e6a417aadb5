/*
 * Wrapper that accepts IBAN accounts, bank accounts or IsBankCodeLine values through implicit
 * conversions.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    public sealed class IsBankAccount : WrappedAccount
    {
        /// <summary>
        /// Private constructor: an instance can only come from one of the three conversions below,
        /// so no other Account subtype can be wrapped.
        /// </summary>
        private IsBankAccount(Account account)
            : base(account)
        {
        }

        public static implicit operator IsBankAccount(IbanAccount ibanAccount)
        {
            return new IsBankAccount(ibanAccount);
        }

        public static implicit operator IsBankAccount(BankAccount bankAccount)
        {
            return new IsBankAccount(bankAccount);
        }

        public static implicit operator IsBankAccount(IsBankCodeLine isBankCodeLine)
        {
            return new IsBankAccount(isBankCodeLine);
        }
    }
}
