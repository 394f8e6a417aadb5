using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The accounting plan template interface
    /// </summary>
    public interface IAccountingPlanTemplate
    {
        /// <summary>
        /// Compare with an other template
        /// </summary>
        /// <param name="template">The other template</param>
        /// <returns>A boolean indicating if both templates are equal or not</returns>
        bool AreEqual(IAccountingPlanTemplate template);

        /// <summary>
        /// Gets the template identification
        /// </summary>
        string Identification { get; }

        /// <summary>
        /// Gets the period start date
        /// </summary>
        DateTime StartDate { get; }

        /// <summary>
        /// Gets the period end date
        /// </summary>
        DateTime EndDate { get; }

        /// <summary>
        /// Gets the base currency (CHF, USD, EUR...)
        /// </summary>
        string Currency { get; }

        /// <summary>
        /// Gets the foreign currencies
        /// </summary>
        IEnumerable<IForeignCurrency> ForeignCurrencies { get; }

        /// <summary>
        /// Gets the template configuration
        /// </summary>
        IAccountingPlanTemplateConfiguration Configuration { get; }

        /// <summary>
        /// Gets the accounts
        /// </summary>
        IEnumerable<IAccountingAccount> Accounts { get; }

        /// <summary>
        /// Gets the VAT rates
        /// </summary>
        IEnumerable<IVatRate> VatRates { get; }

        /// <summary>
        /// Gets the VAT codes
        /// </summary>
        IEnumerable<IVatCode> VatCodes { get; }

        /// <summary>
        /// Gets the analytic codes
        /// </summary>
        IEnumerable<IAnalyticCode> AnalyticCodes { get; }

        /// <summary>
        /// Gets the periods
        /// </summary>
        IEnumerable<IAccountingPeriod> Periods { get; }

        /// <summary>
        /// Gets the refered file path
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// Gets a boolean indicated if the template is obsolete or not
        /// </summary>
        bool? Obsolete { get; }

        /// <summary>
        /// Gets the hashcode used to detect modified template
        /// </summary>
        string HashCode { get; }
    }


    /// <summary>
    /// Flags that tell which analyses the template supports: VAT, analytic codes and whether it is
    /// a TDFN.
    /// </summary>
    public interface IAccountingPlanTemplateConfiguration
    {
        /// <summary>
        /// Does the template its VAT analysis for this file?
        /// </summary>
        bool VatHandled { get; }

        /// <summary>
        /// Does the template its Analytic analysis for this file?
        /// </summary>
        bool AnalyticHandled { get; }

        /// <summary>
        /// Gets a value indicating whether the template is a TDFN.
        /// </summary>
        bool IsTdfn { get; }
    }
}
