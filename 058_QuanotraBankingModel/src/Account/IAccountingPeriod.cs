using System;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The IAccountingPeriod interface
    /// </summary>
    public interface IAccountingPeriod
    {
        /// <summary>
        /// Gets the number
        /// </summary>
        string Number { get; }

        /// <summary>
        /// Gets the name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the start date
        /// </summary>
        DateTime? StartDate { get; }
    }
}
