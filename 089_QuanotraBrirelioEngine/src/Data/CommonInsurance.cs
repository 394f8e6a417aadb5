/*
 * Immutable insurance record that keeps four identifying strings and passes the institution id to
 * the base Institution constructor. Each property returns its constructor argument as given, with
 * no checks, so null or empty strings pass straight through. BvgLpp and Insurance build on this
 * class.
 */
namespace Quanotra.Brirelio.Engine.Data
{
	public class CommonInsurance
		: Institution, ICommonInsurance
	{

		public CommonInsurance(string institutionId, string insuranceId, string contractIdentity, string insuranceCompanyName, string customerIdentity)
			: base(institutionId)
		{
			this.insuranceId = insuranceId;
			this.contractIdentity = contractIdentity;
			this.insuranceCompanyName = insuranceCompanyName;
			this.customerIdentity = customerIdentity;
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

		private readonly string insuranceId;
		private readonly string contractIdentity;
		private readonly string insuranceCompanyName;
		private readonly string customerIdentity;
	}
	
}
