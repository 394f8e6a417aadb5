namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The IAccountingSettings interface
    /// </summary>
    public interface IAccountingSettings
    {
        /// <summary>
        /// Gets the account numaber associated with the setting
        /// </summary>
        string AccountNumber { get; }

        /// <summary>
        /// Gets the settings type
        /// </summary>
        AccountingSettingsType Type { get; }
    }
}
