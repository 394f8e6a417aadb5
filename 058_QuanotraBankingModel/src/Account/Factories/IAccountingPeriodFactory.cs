using Quanotra.Banking.Base.Json;
using System;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The IAccountingPeriodFactory interface
    /// </summary>
    public interface IAccountingPeriodFactory : IJsonSerializable<IAccountingPeriod>
    {
        /// <summary>
        /// Create a new IAccountingPeriod instance
        /// </summary>
        /// <param name="number">The period number</param>
        /// <param name="name">The name</param>
        /// <param name="startDate">The start date</param>
        /// <returns>An instance of IAccountingPeriod</returns>
        IAccountingPeriod Create(string number, string name, DateTime? startDate);
    }
}
