/*
 * Holds a contribution whose LPP code resolved, with employee, employer and third-party amounts
 * and a validity date. Type always reports Valid.
 */
using System;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class LppValidContribution : LppContribution
	{
		/// <summary>
		/// Every value is nullable and is stored exactly as received. A null amount means the
		/// source gave no amount, so consumers must not read it as zero.
		/// </summary>
		public LppValidContribution(LppCodeData lppCode, decimal? employeeContribution, decimal? employerContribution, decimal? thirdPartyContribution, DateTime? validAsOf)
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
