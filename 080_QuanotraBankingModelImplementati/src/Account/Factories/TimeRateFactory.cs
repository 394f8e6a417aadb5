/*
 * Creates TimeRate objects from a rate and an optional expiration date.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

using System;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal class TimeRateFactory : Factory<ITimeRate, TimeRate>, ITimeRateFactory
    {
        /// <summary>
        /// Forwards a null expirationDate as null.
        /// </summary>
        public ITimeRate Create(decimal rate, DateTime? expirationDate)
        {
            return new TimeRate(rate, expirationDate);
        }
    }
}
