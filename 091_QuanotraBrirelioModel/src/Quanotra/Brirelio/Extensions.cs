/*
 * Query helpers over an upload request and its salary declaration. ProcessedReceivers yields
 * institutions whose addressee reference is flagged ProcessByDistributor, followed by the flagged
 * offices. AccountingPeriod chooses the period by receiver domain: tax-at-source receivers get the
 * one distinct month found in tax-at-source totals and salaries, and all others get the general
 * declaration period.
 */
using System.Collections.Generic;
using System.Linq;
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio
{
	public static class Extensions
	{
		public static IEnumerable<Receiver> ProcessedReceivers(this UploadRequest source)
		{
			var references = source.Job.Addressees;
			var offices =
				references.Offices
					.Where(r => r.ProcessByDistributor)
					.Select(r => Office.Create(r, null));
			var institutions =
				source.SalaryDeclaration.Company.Institutions
					.Select(i => new { i, r = references[i.ReceiverId] })
					.Where(e => e.r != null && e.r.ProcessByDistributor)
					.Select(e => Institution.Create(e.r, e.i, null));

			return institutions.AsEnumerable<Receiver>().Concat(offices);
		}

		public static IEnumerable<IReceiverReference> ProcessedReferences(this UploadRequest source)
		{
			return source.Job.Addressees.Where(r => r.ProcessByDistributor);
		}

		public static AccountingPeriod AccountingPeriod(this SalaryDeclaration source, ReceiverId receiverId)
		{
			if (receiverId.DomainId == DomainId.TaxAtSource)
			{
				// Distinct collapses repeats because Month overrides Equals and GetHashCode;
				// Single throws when no period or more than one distinct period remains.
				return source.Company.TaxAtSourceAccountingPeriods().Distinct().Single();
			}

			return source.GeneralSalaryDeclarationDescription.AccountingPeriod;
		}

		public static IEnumerable<AccountingPeriod> TaxAtSourceAccountingPeriods(this Company source)
		{
			var totalPeriods =
				from totals in source.SalaryTotals.TaxAtSourceTotals
				select new AccountingPeriod.Month(totals.TotalMonth.CurrentMonth.Value);

			var salaryPeriods = source.Staff.TaxAtSourceSalaries().Select(s => s.CurrentMonth);

			return totalPeriods.Concat(salaryPeriods);
		}

		public static IEnumerable<TaxAtSourceSalary> TaxAtSourceSalaries(this Persons source)
		{
			// Cast throws InvalidCastException if a group contains anything that is not a
			// TaxAtSourceSalary.
			return source.SelectMany(p => p.TaxAtSourceSalaryGroup)
				.Cast<TaxAtSourceSalary>();
		}
	}
}
