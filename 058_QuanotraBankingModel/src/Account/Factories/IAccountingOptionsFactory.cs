using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The IAccountingOptionsFactory interface
    /// </summary>
    public interface IAccountingOptionsFactory : IJsonSerializable<IAccountingOptions>
    {
        /// <summary>
        /// Create a new IAccountingOptions instance
        /// </summary>
        /// <param name="ignoreReconciliation">Indicates if the winding for the account must ignore the reconciliation status</param>
        /// <returns>An instance of IAccountingOptions</returns>
        IAccountingOptions Create(bool? ignoreReconciliation);
    }
}
