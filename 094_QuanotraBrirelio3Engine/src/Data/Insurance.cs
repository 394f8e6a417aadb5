/*
 * Immutable record of one insurance relationship: institution and insurance ids, contract and
 * customer identities, company name and payroll unit, all kept as the strings passed in.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public sealed class Insurance
	{
		/// <summary>
		/// No argument is checked, so any of the six strings may be null or empty. All six share
		/// the string type, so arguments in the wrong order still compile and would silently fill
		/// the wrong properties.
		/// </summary>
		public Insurance(
			string institutionId, string insuranceId, string contractIdentity, string insuranceCompanyName,
			string customerIdentity, string payrollUnit)
		{
			this.institutionId = institutionId;
			this.insuranceId = insuranceId;
			this.contractIdentity = contractIdentity;
			this.insuranceCompanyName = insuranceCompanyName;
			this.customerIdentity = customerIdentity;
			this.payrollUnit = payrollUnit;
		}

		public string InstitutionId
		{
			get
			{
				return this.institutionId;
			}
		}

		public string InsuranceId
		{
			get
			{
				return this.insuranceId;
			}
		}

		public string ContractIdentity
		{
			get
			{
				return this.contractIdentity;
			}
		}

		public string InsuranceCompanyName
		{
			get
			{
				return this.insuranceCompanyName;
			}
		}

		public string CustomerIdentity
		{
			get
			{
				return this.customerIdentity;
			}
		}

		public string PayrollUnit
		{
			get
			{
				return this.payrollUnit;
			}
		}

		private readonly string institutionId;
		private readonly string insuranceId;
		private readonly string contractIdentity;
		private readonly string insuranceCompanyName;
		private readonly string customerIdentity;
		private readonly string payrollUnit;
	}
}
