namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The IRuleAccountingSettings interface
    /// </summary>
    public interface IRuleAccountingSettings : IAccountingSettings
    {
        /// <summary>
        /// Gets a value indicating if the transaction must be ignored during transaction management
        /// </summary>
        bool Ignore { get; }
        
        /// <summary>
        /// Gets the label template
        /// </summary>
        string LabelTemplate { get; }
        
        /// <summary>
        /// Gets the VAT code
        /// </summary>
        string VatCode { get; }
        
        /// <summary>
        /// Gets the VAT rate
        /// </summary>
        decimal? VatRate { get; }
        
        /// <summary>
        /// Gets the analytic code
        /// </summary>
        string AnalyticCode { get; }
    }
}
