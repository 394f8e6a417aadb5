/*
 * Immutable plan record kept per template in CrbInfoFile: date range, .cre file path, currency,
 * foreign currency names, periods and an obsolete flag. FromTemplate builds one from an
 * IAccountingPlanTemplate, and WithFilePath and WithObsolete each copy it with one field changed.
 */
using Quanotra.Banking.Model.Account;
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Base;

namespace Quanotra.Banking.Engine.Statement
{
    public class CrbPlanInfo
    {
        /// <summary>
        /// Obsolete is nullable and only defaults to false, so an explicit null is kept. The
        /// parameter order puts obsolete before periods, and the copy methods follow that order.
        /// </summary>
        public CrbPlanInfo(DateTime startDate, DateTime endDate, string filePath = null, string currency = null, IEnumerable<string> foreignCurrencies = null, bool? obsolete = false, IEnumerable<PlanInfoPeriod> periods = null)
        {
            this.StartDate = startDate;
            this.EndDate = endDate;
            this.FilePath = filePath;
            this.Currency = currency;
            this.ForeignCurrencies = foreignCurrencies;
            this.Periods = periods;
            this.Obsolete = obsolete;
        }

        public DateTime StartDate { get; }
        public DateTime EndDate { get; }
        public string FilePath { get; }
        public string Currency { get; }
        public IEnumerable<string> ForeignCurrencies { get; }
        public IEnumerable<PlanInfoPeriod> Periods { get; }
        public bool? Obsolete { get; }

        public CrbPlanInfo WithFilePath(string filePath)
        {
            return new CrbPlanInfo(
                this.StartDate,
                this.EndDate,
                filePath,
                this.Currency,
                this.ForeignCurrencies,
                this.Obsolete,
                this.Periods
                );
        }

        /// <summary>
        /// Always leaves a non-null flag, since its parameter is a plain bool.
        /// </summary>
        public CrbPlanInfo WithObsolete(bool obsolete)
        {
            return new CrbPlanInfo(
                this.StartDate,
                this.EndDate,
                this.FilePath,
                this.Currency,
                this.ForeignCurrencies,
                obsolete,
                this.Periods
                );
        }

        public static CrbPlanInfo FromTemplate(IAccountingPlanTemplate template)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();

            // The file path keeps the template's folder and swaps its extension for .cre, the same
            // rule CrbInfoFile.MigratePlanInfo uses: a template Main.xml in folder D gives D
            // combined with Main.cre. Currency names and periods are materialized with ToList, and
            // a new plan is never obsolete.
            return new CrbPlanInfo(
                template.StartDate,
                template.EndDate,
                fileSystem.CombinePath(fileSystem.GetDirectoryName(template.FilePath), fileSystem.GetFileNameWithoutExtension(template.FilePath) + ".cre"),
                template.Currency,
                template.ForeignCurrencies.Ensure().Select(fCurrency => fCurrency.Name).ToList(),
                false,
                template.Periods.Ensure().Select(period => PlanInfoPeriod.FromAccountingPeriod(period)).ToList()
                );
        }
    }
}
