namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The account balance category
    /// </summary>
    public enum AccountingAccountCategory
    {
        /// <summary>
        /// The account has not category
        /// </summary>
        None,
        /// <summary>
        /// Asset account (Actif)
        /// </summary>
        Assets,
        /// <summary>
        /// Liability account (Passif)
        /// </summary>
        Liabilities,
        /// <summary>
        /// Charge account (Charges)
        /// </summary>
        Charges,
        /// <summary>
        /// Product account (Produits)
        /// </summary>
        Products,
        /// <summary>
        /// Fortune account (Fortune)
        /// </summary>
        Fortune
    }
}
