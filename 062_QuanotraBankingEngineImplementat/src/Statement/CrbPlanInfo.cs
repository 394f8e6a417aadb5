/*
 * Holds the settings of one plan: date range, currency, foreign currencies, an optional list of
 * periods, the file path, and an obsolete flag. Change it only through WithFilePath and
 * WithObsolete, which copy every other value into a new object. PlanInfoPeriod keeps just the
 * number and start date of an accounting period.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Engine.Implementation.Statement
{
    internal class CrbPlanInfo
    {
        /// <summary>
        /// Obsolete is nullable and defaults to false; Periods defaults to null, not an empty
        /// sequence, so readers must allow for null.
        /// </summary>
        public CrbPlanInfo(
            DateTime startDate,
            DateTime endDate,
            string currency,
            IEnumerable<string> foreignCurrencies,
            string filePath,
            bool? obsolete = false,
            IEnumerable<PlanInfoPeriod> periods = null)
        {
            this.StartDate = startDate;
            this.EndDate = endDate;
            this.Currency = currency;
            this.ForeignCurrencies = foreignCurrencies;
            this.Periods = periods;
            this.FilePath = filePath;
            this.Obsolete = obsolete;
        }

        public DateTime StartDate { get; }
        public DateTime EndDate { get; }
        public string Currency { get; }
        public IEnumerable<string> ForeignCurrencies { get; }
        public IEnumerable<PlanInfoPeriod> Periods { get; }
        public string FilePath { get; }
        public bool? Obsolete { get; }

        public CrbPlanInfo WithFilePath(string filePath)
        {
            return new CrbPlanInfo(this.StartDate, this.EndDate, this.Currency, this.ForeignCurrencies, filePath, this.Obsolete, this.Periods);
        }

        /// <summary>
        /// Takes a non-nullable bool, so after this call Obsolete is always true or false, never
        /// null.
        /// </summary>
        public CrbPlanInfo WithObsolete(bool obsolete)
        {
            return new CrbPlanInfo(this.StartDate, this.EndDate, this.Currency, this.ForeignCurrencies, this.FilePath, obsolete, this.Periods);
        }
    }

    /// <summary>
    /// As a record, two periods compare equal when Number and StartDate match.
    /// </summary>
    internal sealed record class PlanInfoPeriod(string Number, DateTime? StartDate)
    {
        public static PlanInfoPeriod FromAccountingPeriod(IAccountingPeriod period)
        {
            return new PlanInfoPeriod(period.Number, period.StartDate);
        }
    }
}
