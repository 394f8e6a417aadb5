

/*
 * Insurance carrying the id, company name, customer identity and contract identity that KtgAmc,
 * UvgLaa, UvgzLaac and BvgLpp inherit; each reads through Instance viewed as
 * ICommonInsuranceInstance.
 */
namespace Quanotra.Brirelio.Model
{
	public class CommonInsurance : Insurance, ICommonInsurance
	{
		public CommonInsurance(IInsuranceReference reference, ICommonInsuranceInstance instance, IInsuranceState state) : base(reference, instance, state)
		{ }

		public string InsuranceId
		{
			get { return CommonInsuranceInstance.InsuranceId; }
		}

		public string InsuranceCompanyName
		{
			get { return CommonInsuranceInstance.InsuranceCompanyName; }
		}

		public string CustomerIdentity
		{
			get { return CommonInsuranceInstance.CustomerIdentity; }
		}

		public string ContractIdentity
		{
			get { return CommonInsuranceInstance.ContractIdentity; }
		}

		protected ICommonInsuranceInstance CommonInsuranceInstance
		{
			get { return Instance as ICommonInsuranceInstance; }
		}
	}
}
