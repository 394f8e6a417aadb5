using System;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The ITimeRate interface
    /// </summary>
    public interface ITimeRate
    {
        /// <summary>
        /// Gets the rate
        /// </summary>
        decimal Rate { get; }

        /// <summary>
        /// Gets the expiration date
        /// </summary>
        DateTime? ExpirationDate { get; }
    }
}
