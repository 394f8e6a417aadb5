using Quanotra.Banking.Base.Json;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The IVatRateFactory interface
    /// </summary>
    public interface IVatRateFactory : IJsonSerializable<IVatRate>
    {
        /// <summary>
        /// Create a new IVatRate instance
        /// </summary>
        /// <param name="timeline">The vat rates</param>
        /// <param name="isTdfn">Indicates a TDFN</param>
        /// <returns>An instance of IVatRate</returns>
        IVatRate Create(IEnumerable<ITimeRate> timeline, bool? isTdfn);
    }
}
