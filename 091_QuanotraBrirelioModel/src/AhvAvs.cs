

/*
 * Insurance whose three AkCc numbers are read on each access from the base Instance viewed as
 * IAhvAvsInstance; the as cast gives null when the instance is another kind.
 */
namespace Quanotra.Brirelio.Model
{
	public class AhvAvs : Insurance, IAhvAvs
	{
		public AhvAvs(IInsuranceReference reference, IAhvAvsInstance instance, AhvAvsState state) : base(reference, instance, state)
		{ }

		public string AkCcBranchNumber
		{
			get { return AhvAvsInstance.AkCcBranchNumber; }
		}

		public string AkCcCustomerNumber
		{
			get { return AhvAvsInstance.AkCcCustomerNumber; }
		}

		public string AkCcSubNumber
		{
			get { return AhvAvsInstance.AkCcSubNumber; }
		}

		protected IAhvAvsInstance AhvAvsInstance
		{
			get { return Instance as IAhvAvsInstance; }
		}
	}
}
