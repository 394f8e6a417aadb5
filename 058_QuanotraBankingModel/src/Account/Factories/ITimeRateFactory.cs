using Quanotra.Banking.Base.Json;
using System;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The ITimeRateFactory interface
    /// </summary>
    public interface ITimeRateFactory : IJsonSerializable<ITimeRate>
    {
        /// <summary>
        /// Create a new ITimeRate instance
        /// </summary>
        /// <param name="rate">The rate</param>
        /// <param name="expirationDate">The expiration date</param>
        /// <returns>An instance of ITimeRate</returns>
        ITimeRate Create(decimal rate, DateTime? expirationDate);
    }
}
