

/*
 * Common insurance for the KtgAmc domain that adds only a typed view of Instance as
 * IKtgAmcInstance.
 */
namespace Quanotra.Brirelio.Model
{
	public class KtgAmc : CommonInsurance, IKtgAmc
	{
		public KtgAmc(IInsuranceReference reference, IKtgAmcInstance instance, KtgAmcState state) : base(reference, instance, state)
		{ }

		protected IKtgAmcInstance KtgAmcInstance
		{
			get { return Instance as IKtgAmcInstance; }
		}
	}
}
