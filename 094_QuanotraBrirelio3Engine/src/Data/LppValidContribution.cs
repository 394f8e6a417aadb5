/*
 * Contribution variant with Type fixed to Valid, holding employee, employer and third-party
 * amounts and a valid-as-of date for one LPP code.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	using System;

	public sealed class LppValidContribution : LppContribution
	{
		/// <summary>
		/// Every amount and the date are nullable, so a missing share stays null rather than zero.
		/// Adding nullable decimals with + yields null when either side is null, so a sum must use
		/// GetValueOrDefault or test each value first.
		/// </summary>
		public LppValidContribution(
			LppCodeData lppCode, decimal? employeeContribution, decimal? employerContribution,
			decimal? thirdPartyContribution, DateTime? validAsOf)
			: base(lppCode)
		{
			this.employeeContribution = employeeContribution;
			this.employerContribution = employerContribution;
			this.thirdPartyContribution = thirdPartyContribution;
			this.validAsOf = validAsOf;
		}

		public override LppContributionType Type
		{
			get
			{
				return LppContributionType.Valid;
			}
		}

		public decimal? EmployeeContribution
		{
			get
			{
				return this.employeeContribution;
			}
		}

		public decimal? EmployerContribution
		{
			get
			{
				return this.employerContribution;
			}
		}

		public decimal? ThirdPartyContribution
		{
			get
			{
				return this.thirdPartyContribution;
			}
		}

		public DateTime? ValidAsOf
		{
			get
			{
				return this.validAsOf;
			}
		}

		private readonly decimal? employeeContribution;
		private readonly decimal? employerContribution;
		private readonly decimal? thirdPartyContribution;
		private readonly DateTime? validAsOf;
	}
}
