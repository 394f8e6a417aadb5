using Quanotra.Banking.Base.Json;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The IAnalyticCodeFactory interface
    /// </summary>
    public interface IAnalyticCodeFactory : IJsonSerializable<IAnalyticCode>
    {
        /// <summary>
        /// Create a new IAnalyticCode instance
        /// </summary>
        /// <param name="code">The code</param>
        /// <param name="names">The names</param>
        /// <returns>An instance of IAnalyticCode</returns>
        IAnalyticCode Create(string code, IDictionary<string, string> names);
    }
}
