/*
 * Postal account number; storage and the Othr/Id output come entirely from NumberAccount.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Tools;

    public sealed class PostalAccount : NumberAccount
    {
        public PostalAccount(ExtendedSwiftString1To34 accountNumber)
            : base(accountNumber)
        {
        }
    }
}
