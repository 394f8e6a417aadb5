namespace Quanotra.Pay.SixIbanTool
{
    /// <summary>
    /// API versions of a ClxServer as read from the ISO information files (080's copy is internal).
    /// </summary>
    public sealed class ClxApiVersions : IClxApiVersions
    {
        public ClxApiVersions(string assetsAccounts, string contractContract, string contractPerson, string paymentPain)
        {
            this.AssetsAccounts = assetsAccounts;
            this.ContractContract = contractContract;
            this.ContractPerson = contractPerson;
            this.PaymentPain = paymentPain;
        }

        public string AssetsAccounts { get; }

        public string ContractContract { get; }

        public string ContractPerson { get; }

        public string PaymentPain { get; }
    }
}
