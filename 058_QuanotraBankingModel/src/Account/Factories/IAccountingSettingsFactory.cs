using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The IAccountingSettingsFactory interface
    /// </summary>
    public interface IAccountingSettingsFactory : IJsonSerializable<IAccountingSettings>
    {
        /// <summary>
        /// Create a new IDefaultAccountingSettings instance
        /// </summary>
        /// <param name="accountNumber">The account number</param>
        /// <param name="ignore">Indicates if the transaction must be ignored during transaction management</param>
        /// <param name="labelTemplate">The label template</param>
        /// <returns>An instance of IDefaultAccountingSettings</returns>
        IAccountingSettings CreateDefault(string accountNumber, bool ignore, string labelTemplate);

        /// <summary>
        /// Create a new ICashAccountingSettings instance
        /// </summary>
        /// <param name="accountNumber">The account number</param>
        /// <param name="depositIgnore">Indicates if a deposit must be ignored during transaction management</param>
        /// <param name="withdrawalIgnore">Indicates if a withdrawal must be ignored during transaction management</param>
        /// <param name="depositLabelTemplate">The deposit label template</param>
        /// <param name="withdrawalLabelTemplate">The withdrawal label template</param>
        /// <returns>An instance of ICashAccountingSettings</returns>
        IAccountingSettings CreateCash(string accountNumber, bool depositIgnore, bool withdrawalIgnore, string depositLabelTemplate, string withdrawalLabelTemplate);

        /// <summary>
        /// Create a new IAssetsAccountingSettings instance
        /// </summary>
        /// <param name="accountNumber">The account number</param>
        /// <returns>An instance of IAssetsAccountingSettings</returns>
        IAccountingSettings CreateAssets(string accountNumber);
        
        /// <summary>
        /// Create a new IRuleAccountingSettings instance
        /// </summary>
        /// <param name="accountNumber">The account number</param>
        /// <param name="ignore">Indicates if the transaction must be ignored during transaction management</param>
        /// <param name="labelTemplate">The label template</param>
        /// <param name="vatCode">The vat code</param>
        /// <param name="vatRate">The vat rate</param>
        /// <param name="analyticCode">The analytic code</param>
        /// <returns>An instance of IRuleAccountingSettings</returns>
        IAccountingSettings CreateRule(string accountNumber, bool ignore, string labelTemplate, string vatCode, decimal? vatRate, string analyticCode);
    }
}
