namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The IDefaultAccountingSettings interface
    /// </summary>
    public interface IDefaultAccountingSettings : IAccountingSettings
    {
        /// <summary>
        /// Gets a value indicating if a transaction must be ignored during transaction management
        /// </summary>
        bool Ignore { get; }
        
        /// <summary>
        /// Gets the label template
        /// </summary>
        string LabelTemplate { get; }
    }
}
