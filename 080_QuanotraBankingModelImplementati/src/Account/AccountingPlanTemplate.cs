/*
 * Immutable value types that make up an accounting plan template: accounts, periods, VAT rates and
 * codes, analytic codes, foreign currencies and the template's configuration flags. Each class
 * only copies its constructor arguments into get-only properties, so the collections and
 * dictionaries it receives are kept by reference and not copied. A template gathers the others:
 * VAT codes hold a VAT rate object, VAT rates hold a timeline of time rates, and accounts carry
 * VAT and analytic codes as plain strings. Whether two templates match is decided by their stored
 * hash string alone.
 */
using Quanotra.Banking.Model.Account;
using System;
using System.Collections.Generic;
namespace Quanotra.Banking.Model.Implementation.Account
{

    /// <summary>
    /// One account of the plan. Names maps string keys to name strings, and Hash is stored exactly
    /// as given because nothing in this class computes it.
    /// </summary>
    internal class AccountingAccount : IAccountingAccount
    {
        #region Constructors
        public AccountingAccount(string number, AccountingAccountCategory category,
            IDictionary<string, string> names, string vatCode, string analyticCode,
            string currency, string hash)
        {
            this.Number = number;
            this.Category = category;
            this.Names = names;
            this.VatCode = vatCode;
            this.AnalyticCode = analyticCode;
            this.Currency = currency;
            this.Hash = hash;
        }
        #endregion

        #region Public properties
        public string Number { get; }
        public AccountingAccountCategory Category { get; }
        public IDictionary<string, string> Names { get; }
        public string VatCode { get; }
        public string AnalyticCode { get; }
        public string Currency { get; }
        public string Hash { get; }
        #endregion
    }

    /// <summary>
    /// StartDate may be null, and no end date is stored. Nothing here orders periods or checks that
    /// their Number values are unique.
    /// </summary>
    internal class AccountingPeriod : IAccountingPeriod
    {
        public AccountingPeriod(string number, string name, DateTime? startDate)
        {
            this.Number = number;
            this.Name = name;
            this.StartDate = startDate;
        }
        #region IAccountingPeriod Members
        public string Number { get; }
        public string Name { get; }
        public DateTime? StartDate { get; }
        #endregion
    }

    /// <summary>
    /// StartDate and EndDate are non-nullable, unlike the period start dates. Nothing here checks
    /// that StartDate comes before EndDate, or that periods and accounts fall within that range.
    /// </summary>
    internal class AccountingPlanTemplate : IAccountingPlanTemplate
    {
        #region Constructors
        public AccountingPlanTemplate(string identification, DateTime startDate, DateTime endDate,
            string currency,
            IEnumerable<IForeignCurrency> foreignCurrencies,
            IAccountingPlanTemplateConfiguration configuration,
            IEnumerable<IAccountingAccount> accounts, 
            IEnumerable<IVatRate> vatRates, IEnumerable<IVatCode> vatCodes,
            IEnumerable<IAnalyticCode> analyticCodes,
            IEnumerable<IAccountingPeriod> periods,
            string filePath, bool? obsolete, string hashCode)
        {
            this.Identification = identification;
            this.StartDate = startDate;
            this.EndDate = endDate;
            this.Currency = currency;
            this.ForeignCurrencies = foreignCurrencies;
            this.Configuration = configuration;
            this.Accounts = accounts;
            this.VatRates = vatRates;
            this.VatCodes = vatCodes;
            this.AnalyticCodes = analyticCodes;
            this.Periods = periods;
            this.FilePath = filePath;
            this.Obsolete = obsolete;
            this.HashCode = hashCode;
        }
        #endregion

        #region IAccountingPlanTemplate Members
        /// <summary>
        /// Compares only HashCode with ordinal string ==, and every other property is ignored. Two
        /// templates with the same hash but different file paths or accounts count as equal, and
        /// two templates whose HashCode is null also count as equal.
        /// </summary>
        public bool AreEqual(IAccountingPlanTemplate template)
        {
            return this.HashCode == template.HashCode;
        }
        #region Public properties
        public string Identification { get; }
        public DateTime StartDate { get; }
        public DateTime EndDate { get; }
        public string Currency { get; }
        public IEnumerable<IForeignCurrency> ForeignCurrencies { get; }
        public IAccountingPlanTemplateConfiguration Configuration { get; }
        public IEnumerable<IAccountingAccount> Accounts { get; }
        public IEnumerable<IVatRate> VatRates { get; }
        public IEnumerable<IVatCode> VatCodes { get; }
        public IEnumerable<IAnalyticCode> AnalyticCodes { get; }
        public IEnumerable<IAccountingPeriod> Periods { get; }
        public string FilePath { get; }
        /// <summary>
        /// Nullable, so null is kept as a third state apart from true and false.
        /// </summary>
        public bool? Obsolete { get; }
        public string HashCode { get; }
        #endregion
        #endregion
    }

    /// <summary>
    /// Flags for the whole template. IsTdfn is non-nullable here, while VatRate.IsTdfn is nullable,
    /// so a single rate can leave it unset.
    /// </summary>
    internal class AccountingPlanTemplateConfiguration : IAccountingPlanTemplateConfiguration
    {
        #region Constructors
        public AccountingPlanTemplateConfiguration(
            bool vatHandled, bool analyticHandled, bool isTdfn)
        {
            this.VatHandled = vatHandled;
            this.AnalyticHandled = analyticHandled;
            this.IsTdfn = isTdfn;
        }
        #endregion

        #region IAccountingPlanTemplateConfiguration Members
        #region Public properties
        public bool VatHandled { get; }
        public bool AnalyticHandled { get; }
        public bool IsTdfn { get; }
        #endregion
        #endregion
    }

    internal class AnalyticCode : IAnalyticCode
    {
        #region Constructors
        public AnalyticCode(string code, IDictionary<string, string> names)
        {
            this.Code = code;
            this.Names = names;
        }
        #endregion

        #region IAnalyticCode Members
        #region Public properties
        public string Code { get; }
        public IDictionary<string, string> Names { get; }
        #endregion
        #endregion
    }

    /// <summary>
    /// ExchangeRate is a decimal, so arithmetic on it avoids binary floating-point rounding. No
    /// check rejects a zero or negative rate.
    /// </summary>
    internal class ForeignCurrency : IForeignCurrency
    {
        #region Constructors
        public ForeignCurrency(string name, decimal exchangeRate)
        {
            this.Name = name;
            this.ExchangeRate = exchangeRate;
        }
        #endregion

        #region IForeignCurrency Members
        #region Public properties
        public string Name { get; }
        public decimal ExchangeRate { get; }
        #endregion
        #endregion
    }

    /// <summary>
    /// One entry of a VAT rate timeline. ExpirationDate may be null, and nothing here sorts the
    /// entries or checks that their dates increase.
    /// </summary>
    internal class TimeRate : ITimeRate
    {
        #region Constructors
        public TimeRate(decimal rate, DateTime? expirationDate)
        {
            this.Rate = rate;
            this.ExpirationDate = expirationDate;
        }
        #endregion

        #region ITimeRate Members
        #region Public properties
        public decimal Rate { get; }
        public DateTime? ExpirationDate { get; }
        #endregion
        #endregion
    }

    /// <summary>
    /// Holds the IVatRate object itself rather than a key, so several codes can share one rate
    /// instance.
    /// </summary>
    internal class VatCode : IVatCode
    {
        #region Constructors
        public VatCode(string code, string name, IVatRate rate)
        {
            this.Code = code;
            this.Name = name;
            this.Rate = rate;
        }
        #endregion

        #region IVatCode Members
        #region Public properties
        public string Code { get; }
        public string Name { get; }
        public IVatRate Rate { get; }
        #endregion
        #endregion
    }

    /// <summary>
    /// Timeline is stored as given. No method here picks the rate that applies on a date, so
    /// callers must do that lookup over the sequence themselves.
    /// </summary>
    internal class VatRate : IVatRate
    {
        #region Constructors
        public VatRate(IEnumerable<ITimeRate> timeline, bool? isTdfn)
        {
            this.Timeline = timeline;
            this.IsTdfn = isTdfn;
        }
        #endregion

        #region IVatRate Members
        #region Public properties
        public IEnumerable<ITimeRate> Timeline { get; }
        public bool? IsTdfn { get; }
        #endregion
        #endregion
    }
}
