/*
 * Sealed insurance record that adds one read-only value, the payroll unit. Its other five
 * constructor arguments go unchanged to CommonInsurance.
 */
namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class BvgLpp
		: CommonInsurance
	{

		public BvgLpp(string institutionId, string insuranceId, string contractIdentity, string insuranceCompanyName, string customerIdentity, string payrollUnit)
			: base (institutionId, insuranceId, contractIdentity, insuranceCompanyName, customerIdentity)
		{
			this.payrollUnit = payrollUnit;
		}

		public string PayrollUnit
		{
			get
			{
				return this.payrollUnit;
			}
		}


		private readonly string payrollUnit;
	}

}
