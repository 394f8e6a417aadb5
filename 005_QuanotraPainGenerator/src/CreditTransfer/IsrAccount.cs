/*
 * Number account with no behaviour of its own; NumberAccount stores and writes out its number.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Tools;

    public sealed class IsrAccount : NumberAccount
    {
        public IsrAccount(ExtendedSwiftString1To34 accountNumber)
            : base(accountNumber)
        {
        }
    }
}
