using System.Collections.Generic;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The IVatRate interface
    /// </summary>
    public interface IVatRate
    {
        /// <summary>
        /// Gets the vat rates
        /// </summary>
        IEnumerable<ITimeRate> Timeline { get; }

        /// <summary>
        /// Gets the TDFN flag
        /// </summary>
        bool? IsTdfn { get; }
    }
}
