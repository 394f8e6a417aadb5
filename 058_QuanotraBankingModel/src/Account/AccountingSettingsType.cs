namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The type of accounting settings
    /// </summary>
    public enum AccountingSettingsType
    {
        /// <summary>
        /// User defined accounting settings
        /// </summary>
        Default,
        /// <summary>
        /// Cash settings
        /// </summary>
        Cash,
        /// <summary>
        /// Assets settings
        /// </summary>
        Assets,
        /// <summary>
        /// User rule settings
        /// </summary>
        Rule
    }
}
