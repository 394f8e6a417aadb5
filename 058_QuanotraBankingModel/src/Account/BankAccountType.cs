namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The type of account
    /// </summary>
    public enum BankAccountType
    {
        /// <summary>
        /// International account
        /// </summary>
        Iban,
        /// <summary>
        /// Postful account
        /// </summary>
        Bvr
    }
}
