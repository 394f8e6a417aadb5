using System.Collections.Generic;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The IAnalyticCode interface
    /// </summary>
    public interface IAnalyticCode
    {
        /// <summary>
        /// Gets the code
        /// </summary>
        string Code { get; }

        /// <summary>
        /// Gets the names
        /// </summary>
        IDictionary<string, string> Names { get; }
    }
}
