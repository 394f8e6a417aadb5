namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The account accounting options
    /// </summary>
    public interface IAccountingOptions
    {
        /// <summary>
        /// Indicates if the winding for the account must ignore the reconciliation status
        /// </summary>
        bool? IgnoreReconciliation { get; }
    }
}
