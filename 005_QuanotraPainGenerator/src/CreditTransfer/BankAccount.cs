/*
 * Bank account given by a 1-to-34 character number; its storage and Othr/Id output come from
 * NumberAccount.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Tools;

    public sealed class BankAccount : NumberAccount
    {
        public BankAccount(ExtendedSwiftString1To34 accountNumber)
            : base(accountNumber)
        {
        }
    }
}
