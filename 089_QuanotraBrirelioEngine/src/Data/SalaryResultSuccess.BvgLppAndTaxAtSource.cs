/*
 * Defines three salary result types. The first is a BVG/LPP success, which holds the insurance,
 * two dates, the LPP code definitions, the employee list and the summary totals. The second is a
 * tax-at-source quittance without completion, which passes its notifications and institution to
 * its base. The third is a tax-at-source success, which holds the institution and the date up to
 * which changes were considered. The BVG/LPP type copies its two sequences into read-only lists
 * when it is constructed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class BvgLppSalaryResultSuccess : SalaryResultSuccess
	{
		/// <summary>
		/// The order of the parameters matters, because the two dates have the same type and a swap
		/// would not be caught.
		/// </summary>
		public BvgLppSalaryResultSuccess
			(
				Sb.INotificationsGroup notifications,
				BvgLpp insurance,
				System.DateTime changesConsideredUpTo,
				System.DateTime validAsOf,
				IEnumerable<LppCodeDefinition> lppCodeDescriptions,
				IEnumerable<LppEmployee> lppPersons,
				Sb.SummaryPersons employeeTotals,
				Sb.BvgLppSummaryContributions contributionTotals
			) : base(notifications)
		{
			this.insurance = insurance;
			this.changesConsideredUpTo = changesConsideredUpTo;
			this.validAsOf = validAsOf;
			// ToList evaluates each deferred sequence once, here. For the employees, this is where
			// LppEmployee.FromModel converts and sorts. Later reads of the properties then return
			// the same objects instead of repeating that work. A null sequence throws
			// ArgumentNullException.
			this.lppCodeDescriptions = lppCodeDescriptions.ToList().AsReadOnly();
			this.lppPersons = lppPersons.ToList().AsReadOnly();
			// The two totals are kept as model objects and are not converted.
			this.employeeTotals = employeeTotals;
			this.contributionTotals = contributionTotals;
		}

		public override SalaryResultType Type
		{
			get
			{
				return SalaryResultType.Success;
			}
		}

		public BvgLpp Insurance
		{
			get
			{
				return this.insurance;
			}
		}

		public System.DateTime ChangesConsideredUpTo
		{
			get
			{
				return this.changesConsideredUpTo;
			}
		}

		public System.DateTime ValidAsOf
		{
			get
			{
				return this.validAsOf;
			}
		}

		public ReadOnlyCollection<LppCodeDefinition> LppCodeDescriptions
		{
			get
			{
				return this.lppCodeDescriptions;
			}
		}

		public ReadOnlyCollection<LppEmployee> LppPersons
		{
			get
			{
				return this.lppPersons;
			}
		}

		public Sb.SummaryPersons EmployeeTotals
		{
			get
			{
				return this.employeeTotals;
			}
		}

		public Sb.BvgLppSummaryContributions ContributionTotals
		{
			get
			{
				return this.contributionTotals;
			}
		}

		private readonly BvgLpp insurance;
		private readonly System.DateTime changesConsideredUpTo;
		private readonly System.DateTime validAsOf;
		private readonly ReadOnlyCollection<LppCodeDefinition> lppCodeDescriptions;
		private readonly ReadOnlyCollection<LppEmployee> lppPersons;
		private readonly Sb.SummaryPersons employeeTotals;
		private readonly Sb.BvgLppSummaryContributions contributionTotals;
	}

	/// <summary>
	/// Adds no members; it only passes the notifications and the tax-at-source institution to its
	/// base.
	/// </summary>
	public class TaxAtSourceSalaryQuittanceWithoutCompletion : SalaryQuittanceWithoutCompletion
	{
		public TaxAtSourceSalaryQuittanceWithoutCompletion(Sb.INotificationsGroup notifications, TaxAtSource institution)
			: base(notifications, institution)
		{
		}
	}

	/// <summary>
	/// Type is not overridden here, so its value comes from SalaryResultSuccess.
	/// </summary>
	public class TaxAtSourceSalaryResultSuccess : SalaryResultSuccess
	{
		public TaxAtSourceSalaryResultSuccess(Sb.INotificationsGroup notifications, TaxAtSource institution, System.DateTime changesConsideredUpTo)
			: base(notifications)
		{
			this.institution = institution;
			this.changesConsideredUpTo = changesConsideredUpTo;
		}

		public TaxAtSource Institution
		{
			get
			{
				return this.institution;
			}
		}

		public System.DateTime ChangesConsideredUpTo
		{
			get
			{
				return this.changesConsideredUpTo;
			}
		}

		private readonly TaxAtSource institution;
		private readonly System.DateTime changesConsideredUpTo;
	}
}
