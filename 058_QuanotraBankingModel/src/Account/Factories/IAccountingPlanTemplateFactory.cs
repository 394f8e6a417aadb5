using Quanotra.Banking.Base.Json;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The IAccountingPlanTemplateFactory interface
    /// </summary>
    public interface IAccountingPlanTemplateFactory : IJsonSerializable<IAccountingPlanTemplate>
    {
        /// <summary>
        /// Create a new IAccountingPlanTemplate instance
        /// </summary>
        /// <param name="identification">The unique code of the template</param>
        /// <param name="startDate">The period start date</param>
        /// <param name="endDate">The period end date</param>
        /// <param name="currency">The pay account currency (CHF, USD, EUR...)</param>
        /// <param name="foreignCurrencies">The acceptable currencies (besides Currency)</param>
        /// <param name="configuration">The configuration flags</param>
        /// <param name="accounts">The list of accounts</param>
        /// <param name="vatRates">The list of vat rates</param>
        /// <param name="vatCodes">The list of vat codes</param>
        /// <param name="analyticCodes">The list of analytic codes</param>
        /// <param name="periods">The periods</param>
        /// <param name="filePath">The linked file path</param>
        /// <param name="hashCode">The hashcode used to detect modified template</param>
        /// <returns>An instance of IAccountingPlanTemplate</returns>
        IAccountingPlanTemplate Create(string identification, DateTime startDate, DateTime endDate, string currency, IEnumerable<IForeignCurrency> foreignCurrencies, IAccountingPlanTemplateConfiguration configuration, IEnumerable<IAccountingAccount> accounts, IEnumerable<IVatRate> vatRates, IEnumerable<IVatCode> vatCodes, IEnumerable<IAnalyticCode> analyticCodes, IEnumerable<IAccountingPeriod> periods, string filePath, string hashCode);
    }
}
