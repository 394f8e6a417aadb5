/*
 * Immutable set of four version strings, one each for the assets-accounts, contract-contract,
 * contract-person and payment-pain APIs. The constructor stores them unchecked in get-only
 * properties, and ClxServer holds one as ApiVersions.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    public class ClxApiVersions : IClxApiVersions
    {
        public ClxApiVersions(string assetsAccounts, string contractContract, string contractPerson, string paymentPain)
        {
            AssetsAccounts = assetsAccounts;
            ContractContract = contractContract;
            ContractPerson = contractPerson;
            PaymentPain = paymentPain;
        }

        public string AssetsAccounts { get; }
        public string ContractContract { get; }
        public string ContractPerson { get; }
        public string PaymentPain { get; }
    }
}
