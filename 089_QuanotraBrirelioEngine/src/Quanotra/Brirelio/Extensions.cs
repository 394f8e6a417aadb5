/*
 * Query helpers that select the receivers and references flagged for the distributor and find the
 * accounting period for a receiver.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quanotra;
using Quanotra.Brirelio;

using Quanotra.Brirelio.Engine.Model;

namespace Quanotra.Brirelio
{
	public static class Extensions
	{
		/// <summary>
		/// The queries are deferred, so each enumeration creates new receiver objects, all with
		/// null state; institutions come before offices.
		/// </summary>
		public static IEnumerable<Receiver> ProcessedReceivers(this UploadRequest source)
		{
			var references = source.Job.Addressees;

			var offices =
				from r in references.Offices
				where
					r.ProcessByDistributor
				select
					Office.Create(r, null);

			var institutions =
				from i in source.SalaryDeclaration.Company.Institutions
				let r = references[i.ReceiverId]
				where r.ProcessByDistributor
				select
					Institution.Create(r, i, null);

			return institutions.Cast<Receiver>().Concat(offices);
		}

		public static IEnumerable<IReceiverReference> ProcessedReferences(this UploadRequest source)
		{
			var references = source.Job.Addressees;
			return
				from r in references
				where r.ProcessByDistributor
				select r;
		}

		public static AccountingPeriod AccountingPeriod(this SalaryDeclaration source, ReceiverId receiverId)
		{
			// For tax-at-source receivers, the current months of all salaries must reduce to one
			// period; Single throws when there is none or more than one distinct period.
			return
				receiverId.DomainId == DomainId.TaxAtSource
				? source.Company.Staff.TaxAtSourceAccountingPeriods().Distinct().Single()
				: source.GeneralSalaryDeclarationDescription.AccountingPeriod;
		}

		public static IEnumerable<AccountingPeriod> TaxAtSourceAccountingPeriods(this Persons source)
		{
			return from s in source.TaxAtSourceSalaries() select s.CurrentMonth;
		}

		public static IEnumerable<TaxAtSourceSalary> TaxAtSourceSalaries(this Persons source)
		{
			return
				from p in source
				from s in p.TaxAtSourceSalaryGroup
				select (TaxAtSourceSalary) s;
		}
	}
}
