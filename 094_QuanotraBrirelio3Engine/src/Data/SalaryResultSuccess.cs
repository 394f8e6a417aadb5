/*
 * Successful salary outcome: the insurance, two reference dates, the LPP code definitions, the
 * per-person records and two sets of totals, plus notifications from the base. The two sequences
 * are copied once into read-only lists in the constructor, while the insurance and totals objects
 * are kept by reference. Type is fixed to Success, which callers check before casting to reach
 * these members.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	public sealed class SalaryResultSuccess : SalaryResult
	{
		public SalaryResultSuccess(
			Notifications notifications, Insurance insurance, DateTime changesConsideredUpTo, DateTime validAsOf,
			IEnumerable<LppCodeDefinition> lppCodeDescriptions, IEnumerable<LppEmployee> lppPersons,
			SalaryResultSuccessEmployeeTotals employeeTotals, SalaryResultSuccessContributionTotals contributionTotals)
			: base(notifications)
		{
			this.insurance = insurance;
			this.changesConsideredUpTo = changesConsideredUpTo;
			this.validAsOf = validAsOf;
			// ToList enumerates each sequence once and throws on null, so callers pass empty
			// sequences rather than null; LppCodeDescriptions and LppPersons are then never null.
			this.lppCodeDescriptions = lppCodeDescriptions.ToList().AsReadOnly();
			this.lppPersons = lppPersons.ToList().AsReadOnly();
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

		public Insurance Insurance
		{
			get
			{
				return this.insurance;
			}
		}

		/// <summary>
		/// Both dates are non-nullable, unlike the optional dates on other results, so a value is
		/// always present.
		/// </summary>
		public DateTime ChangesConsideredUpTo
		{
			get
			{
				return this.changesConsideredUpTo;
			}
		}

		public DateTime ValidAsOf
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

		public SalaryResultSuccessEmployeeTotals EmployeeTotals
		{
			get
			{
				return this.employeeTotals;
			}
		}

		public SalaryResultSuccessContributionTotals ContributionTotals
		{
			get
			{
				return this.contributionTotals;
			}
		}

		private readonly Insurance insurance;
		private readonly DateTime changesConsideredUpTo;
		private readonly DateTime validAsOf;
		private readonly ReadOnlyCollection<LppCodeDefinition> lppCodeDescriptions;
		private readonly ReadOnlyCollection<LppEmployee> lppPersons;
		private readonly SalaryResultSuccessEmployeeTotals employeeTotals;
		private readonly SalaryResultSuccessContributionTotals contributionTotals;
	}
}
