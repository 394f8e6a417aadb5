namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The ICashAccountingSettings interface
    /// </summary>
    public interface ICashAccountingSettings : IAccountingSettings
    {
        /// <summary>
        /// Gets a value indicating if a deposit must be ignored during transaction management
        /// </summary>
        bool DepositIgnore { get; }
        
        /// <summary>
        /// Gets a value indicating if a withdrawal must be ignored during transaction management
        /// </summary>
        bool WithdrawalIgnore { get; }
        
        /// <summary>
        /// Gets the deposit label template
        /// </summary>
        string DepositLabelTemplate { get; }
        
        /// <summary>
        /// Gets the withdrawal label template
        /// </summary>
        string WithdrawalLabelTemplate { get; }
    }
}
