using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The IVatCodeFactory interface
    /// </summary>
    public interface IVatCodeFactory : IJsonSerializable<IVatCode>
    {
        /// <summary>
        /// Create a new IVatCode instance
        /// </summary>
        /// <param name="code">The vat code</param>
        /// <param name="name">The name</param>
        /// <param name="rate">The rate</param>
        /// <returns>An instance of IVatCode</returns>
        IVatCode Create(string code, string name, IVatRate rate);
    }
}
