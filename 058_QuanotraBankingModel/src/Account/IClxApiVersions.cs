namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// CLX api versions.
    /// </summary>
    public interface IClxApiVersions
    {
        /// <summary>
        /// Gets the api version of the Assets Accounts API.
        /// </summary>
        /// <value>
        /// The api version of the Assets Accounts API.
        /// </value>
        string AssetsAccounts { get; }

        /// <summary>
        /// Gets the api version of the Contract Contract API.
        /// </summary>
        /// <value>
        /// The api version of the Contract Contract API.
        /// </value>
        string ContractContract { get; }

        /// <summary>
        /// Gets the api version of the Contract Person API.
        /// </summary>
        /// <value>
        /// The api version of the Contract Person API.
        /// </value>
        string ContractPerson { get; }

        /// <summary>
        /// Gets the api version of the Payment Pain API.
        /// </summary>
        /// <value>
        /// The api version of the Payment Pain API.
        /// </value>
        string PaymentPain { get; }
    }
}
