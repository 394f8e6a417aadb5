namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The IVatCode interface
    /// </summary>
    public interface IVatCode
    {
        /// <summary>
        /// Gets the vat code
        /// </summary>
        string Code { get; }
        
        /// <summary>
        /// Gets the name
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// Gets the vat rate
        /// </summary>
        IVatRate Rate { get; }
    }
}
