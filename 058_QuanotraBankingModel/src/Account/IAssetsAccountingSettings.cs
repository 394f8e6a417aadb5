namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The IAssetsAccountingSettings interface: settings of an assets account, which carry only the account number
    /// </summary>
    public interface IAssetsAccountingSettings : IAccountingSettings
    {
    }
}
